/*
 * Small badge components. Each NotifyIcon subclass puts a badge prefab under its own object on
 * Awake and sets it on Start from the GameManager announce data. After that it follows its
 * GlobalNotification methods, which NotificationCenter calls once AddAllObserver has registered
 * the object. Registering with SceneManager as a disposable lets Dispose remove the observers.
 * NotifyNumberIcon does the same with a numbered badge that hides itself at zero.
 */
namespace Saga {
	using UnityEngine;

	public class NotifyIcon : MonoBehaviour, System.IDisposable {
		protected GameObject notifyIconObject;

		/// <summary>
		/// Instantiates the prefab from Resources and returns it, or returns null when the prefab
		/// can't be loaded. With a null parent, the copy stays at the root.
		/// </summary>
		public static GameObject Create(GameObject _parent) {
			GameObject resource = Resources.Load<GameObject>("UI/Common/NotifyIcon");
			if (resource == null) {
				return null;
			}

			GameObject obj = GameObject.Instantiate(resource);
			if (_parent != null)
			{
				obj.transform.SetParent(_parent.transform, false);
			}

			return obj;
		}

		public void Awake () {
			notifyIconObject = Create(gameObject);

			Singleton<NotificationCenter>.Instance.AddAllObserver(this);
			SceneManager.Instance.SetDisposable(this);
		}

		/// <summary>
		/// Dispose undoes only the observer registration and leaves the badge object in place.
		/// </summary>
		public void Dispose() {
			Singleton<NotificationCenter>.Instance.RemoveAllObserver(this);
		}

		public void SetIcon(bool _active) {
			this.notifyIconObject.SetActive(_active);
		}
	}

	public class NotifyIconArenaReward : NotifyIcon {
		public void Start () {
			SetIcon(GameManager.GetGameAnnounce().EnableOperationArenaReward);

			// Moves the badge to (-10, -10) from its anchor for this placement.
			RectTransform rect = notifyIconObject.GetComponent<RectTransform>();
			rect.anchoredPosition = new Vector2(-10,-10);
		}
		
		[GlobalNotification]
		public void GlobalNotifyEnableOperationArenaReward(bool _enable) {
			this.SetIcon(_enable);
		}
	}
	
	public class NotifyIconCharacter : NotifyIcon {
		public void Start () {
			SetIcon(GameManager.GetGameAnnounce().EnableOperationCharacter);
		}
		
		[GlobalNotification]
		public void GlobalNotifyEnableOperationCharacter(bool _enable) {
			this.SetIcon(_enable);
		}
	}
	
	public class NotifyIconGacha : NotifyIcon {
		public void Start() {
			SetIcon(GameManager.GetGameAnnounce().EnableOperationGacha);
		}
		
		[GlobalNotification]
		public void GlobalNotifyEnableOperationGacha(bool _enable) {
			this.SetIcon(_enable);
		}
	}
	
	public class NotifyIconInfo : NotifyIcon {
		public void Start () {
			SetIcon(GameManager.GetGameAnnounce().IsNewInfo);
		}
		
		[GlobalNotification]
		public void GlobalNotifyEnableOperationInfo(bool _enable) {
			this.SetIcon(_enable);
		}
	}
	
	/// <summary>
	/// The menu badge merges three sources and stays shown while the character flag, the gacha flag
	/// or a mission count above zero holds. A count update to 0 hides it only if both flags are
	/// false.
	/// </summary>
	public class NotifyIconMainMenu : NotifyIcon {
		bool notifyCharacter = false;
		bool notifyGacha = false;
		bool notifyMission = false;

		public void Start () {
			this.notifyCharacter = GameManager.GetGameAnnounce().EnableOperationCharacter;
			this.notifyGacha = GameManager.GetGameAnnounce().EnableOperationGacha;
			this.notifyMission = GameManager.GetGameAnnounce().MissionCount > 0;
			SetIcon(this.notifyCharacter || this.notifyGacha || this.notifyMission);
		}
		
		[GlobalNotification]
		public void GlobalNotifyEnableOperationCharacter(bool _enable) {
			this.notifyCharacter = _enable;
			SetIcon(this.notifyCharacter || this.notifyGacha || this.notifyMission);
		}
		
		[GlobalNotification]
		public void GlobalNotifyEnableOperationGacha(bool _enable) {
			this.notifyGacha = _enable;
			SetIcon(this.notifyCharacter || this.notifyGacha || this.notifyMission);
		}
		
		[GlobalNotification]
		public void GlobalNotifyEnableOperationMission(int _count) {
			this.notifyMission = _count > 0;
			SetIcon(this.notifyCharacter || this.notifyGacha || this.notifyMission);
		}
	}
	
	public class NotifyIconRentalReward : NotifyIcon {
		public void Start () {
			SetIcon(GameManager.GetGameAnnounce().EnableOperationRentalReward);
		}

		[GlobalNotification]
		public void GlobalNotifyEnableOperationRentalReward(bool _enable) {
			this.SetIcon(_enable);
		}
	}
	
	public class NotifyIconShop : NotifyIcon {
		public void Start () {
			SetIcon(GameManager.GetGameAnnounce().EnableOperationShop);
		}

		[GlobalNotification]
		public void GlobalNotifyEnableOperationShop(bool _enable) {
			this.SetIcon(_enable);
		}
	}

	public class NotifyIconShopTab : NotifyIcon {
		/// <summary>
		/// Does its own setup in place of NotifyIcon.Awake, then registers observers and the
		/// disposable the same way.
		/// </summary>
		public void Awake () {
			
			// Reuses a child named NotifyIcon(Clone), the name Instantiate gives a copy of the
			// prefab, so no second badge is added. Either way the badge is placed at (0, -50).
			Transform iconT = gameObject.transform.FindChild("NotifyIcon(Clone)");
			if(iconT == null)
				notifyIconObject = NotifyIcon.Create(gameObject);
			else
				notifyIconObject = iconT.gameObject;

			notifyIconObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -50);

			Singleton<NotificationCenter>.Instance.AddAllObserver(this);
			SceneManager.Instance.SetDisposable(this);
		}

		/// <summary>
		/// Reports whether the badge is currently shown.
		/// </summary>
		public bool IsAvtive()
		{
			return notifyIconObject.activeSelf;
		}
	}
	
	public class NotifyNumberIcon : MonoBehaviour, System.IDisposable {
		protected GameObject notifyIconObject;
		protected StyledText iconNumber;

		public static GameObject Create(GameObject _parent) {
			GameObject resource = Resources.Load<GameObject>("UI/Common/NotifyNumberIcon");
			if (resource == null) {
				return null;
			}
			
			GameObject obj = GameObject.Instantiate(resource);
			if (_parent != null)
			{
				obj.transform.SetParent(_parent.transform, false);
			}
			
			return obj;
		}
		
		public void Awake () {
			notifyIconObject = Create(gameObject);
			// Starting from 0 hides the badge until Start or a notification sets a count.
			this.SetNumber(0);
			
			Singleton<NotificationCenter>.Instance.AddAllObserver(this);
			SceneManager.Instance.SetDisposable(this);
		}
		
		public void Dispose() {
			Singleton<NotificationCenter>.Instance.RemoveAllObserver(this);
		}
		
		public void SetNumber(int _number) {
			// The number text is looked up under the badge once and then cached.
			if(iconNumber == null)
				iconNumber = notifyIconObject.transform.FindChild("NumberStyledText").gameObject.GetComponent<StyledText>();

			// Zero or less hides the whole badge, 100 and above shows 99+, and anything else shows
			// the number. So 42 shows 42 and 150 shows 99+.
			if(_number <= 0)
			{
				notifyIconObject.SetActive(false);
			}
			else if(100 <= _number)
			{
				iconNumber.text = "99+";
				iconNumber.gameObject.SetActive(true);
				notifyIconObject.SetActive(true);
			}
			else
			{
				iconNumber.text = _number.ToString();
				iconNumber.gameObject.SetActive(true);
				notifyIconObject.SetActive(true);
			}
		}
	}

	public class NotifyNumberIconMission : NotifyNumberIcon  {
		public void Start () {
			SetNumber(GameManager.GetGameAnnounce().MissionCount);
		}

		// --------------------
		// Global Notification
		// --------------------

		[GlobalNotification]
		public void GlobalNotifyEnableOperationMission(int _count) {
			this.SetNumber(_count);
		}
	}

	public class NotifyNumberIconPresentbox : NotifyNumberIcon  {
		/// <summary>
		/// Start sets nothing, so the badge stays hidden from Awake's SetNumber(0) until a present
		/// box notification arrives.
		/// </summary>
		public void Start () {
		}

		// --------------------
		// Global Notification
		// --------------------

		[GlobalNotification]
		public void GlobalNotifyEnableOperationPresentBox(int _count) {
			this.SetNumber(_count);
		}
	}
}
