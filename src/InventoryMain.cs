/*
 * Runs the inventory scene. Awake starts loading a shared background sprite and starts a coroutine
 * that waits for the inventory text table and the item holder, then opens the soul crystal tab.
 * Each tab button handler plays a click sound once setup has finished and calls InitializeView.
 * InitializeView shows the off image on all four tab buttons except the chosen one and rebuilds
 * the shared view for that type. The isFadeIn flag decides whether a build fades the screen in or
 * shows a loading indicator.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Saga
{
    public class InventoryMain : SceneMainBase
	{
		[SerializeField] GameObject goButtonSoulCrystalOff;
		[SerializeField] GameObject goButtonOrbOff;
		[SerializeField] GameObject goButtonOrbFragmentOff;
		[SerializeField] GameObject goButtonItemOff;
		[SerializeField] InventoryUIView view;
		[SerializeField] Image background;
		
		bool isFadeIn;
		bool isInitialized;

		public override string GetTutorialName()
		{
			return "inventory";
		}
		
		protected override void Awake()
		{
			base.Awake();
			
			string bgPath = "Additional/Images/Backgrounds/bg_common";
			// The bundle callback can run after the scene is torn down, so the Image is checked
			// before use; alpha is set to 1 so it shows once the sprite is assigned.
			ResourceManager.Instance.GetAssetBundle(bgPath, AssetType.SPRITE, false, (_res) => {
				if (background != null)
				{
					background.sprite = ResourceManager.Instance.Fetch<Sprite>(bgPath);
					background.color = new Color(1f, 1f, 1f, 1f);
				}
			});
            
			StartCoroutine(Initialize());
		}

		public override void PressBackButton()
		{
            SoundPlayer.Instance.PlayButtonCancel();
			base.PressBackButton();
		}
		
		IEnumerator Initialize()
		{
			if(!I18n.Instance.IsLoaded("inventory"))
			{
				I18n.Instance.Load("inventory");
			}
			GameManager.Instance.itemHolder.Initialize();
			// Both loads were started just above; this polls once per frame until each reports
			// done.
			while(!I18n.Instance.IsLoaded("inventory")||!GameManager.Instance.itemHolder.IsInitialized())
			{
				yield return null;
			}
			// Runs before isInitialized is set, so the default tab opens without a button sound.
			OnSoulCrystal();
			isInitialized = true;
			LoadingManager.Instance.FadeIn(0.2f, false);
		}
		
		public void OnSoulCrystal()
		{
			if(isInitialized)
			{
                SoundPlayer.Instance.PlayButtonOK();
			}
			InitializeView(InventoryUIView.TYPE.SOUL_CRYSTAL);
		}
		
		public void OnOrb()
		{
			if(isInitialized)
			{
                SoundPlayer.Instance.PlayButtonOK();
			}
			InitializeView(InventoryUIView.TYPE.ORB);
		}
		
		public void OnOrbFragment()
		{
			if(isInitialized)
			{
                SoundPlayer.Instance.PlayButtonOK();
			}
			InitializeView(InventoryUIView.TYPE.ORB_FRAGMENT);
		}
		
		public void OnItem()
		{
			if(isInitialized)
			{
                SoundPlayer.Instance.PlayButtonOK();
			}
			InitializeView(InventoryUIView.TYPE.ITEM);
		}
		
		void InitializeView(InventoryUIView.TYPE _type)
		{
			goButtonSoulCrystalOff.SetActive(true);
			goButtonOrbOff.SetActive(true);
			goButtonOrbFragmentOff.SetActive(true);
			goButtonItemOff.SetActive(true);
			switch(_type)
			{
			case InventoryUIView.TYPE.SOUL_CRYSTAL:goButtonSoulCrystalOff.SetActive(false);break;
			case InventoryUIView.TYPE.ORB:goButtonOrbOff.SetActive(false);break;
			case InventoryUIView.TYPE.ORB_FRAGMENT:goButtonOrbFragmentOff.SetActive(false);break;
			case InventoryUIView.TYPE.ITEM:goButtonItemOff.SetActive(false);break;
			}
			// On the first build isFadeIn is false, so the else branch sets it and fades the
			// screen in; every later tab switch wraps view.Initialize in a loading indicator
			// instead.
			if(isFadeIn)
			{
				LoadingManager.Instance.ShowLoading(1f);
			}
			view.Initialize(_type);
			if(isFadeIn)
			{
				LoadingManager.Instance.HideLoading();
			}
			else
			{
				isFadeIn = true;
				LoadingManager.Instance.FadeIn(0.2f, false);
			}
		}
	}
}
