/*
 * Plays and caches the game's audio. Background music runs on two alternating sources with
 * one-second crossfades. Sound effects play as one-shots or on a given target, and character
 * voices play the same way. Everything is routed through one AudioMixer whose channel volumes are
 * saved and restored. A single instance is cloned from a prefab and kept across scenes. Enum
 * values map to asset paths, and clips load asynchronously from Resources or from ResourceManager
 * asset bundles, then are cached by path. BGM changes and stops share the bgmFading flag, so only
 * one music transition runs at a time.
 */
namespace Saga
{
	using System.Collections;
	using System.Collections.Generic;
#pragma warning disable 0618
	using SLua;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.Audio;
	
	// サウンドを管理するクラス
	[CustomLuaClass]
	public class SoundPlayer : MonoBehaviour
	{
		/// <summary>
		/// Pairs an asset path with the loader it needs. LoadAsync branches on loadSource, so the
		/// same path string under a different source is fetched by a different system.
		/// </summary>
		private struct SoundPath
		{
			public string path;
			public SOUND_LOAD_SOURCE loadSource;

			public SoundPath(string _path, SOUND_LOAD_SOURCE _loadSource)
			{
				path		= _path;
				loadSource	= _loadSource;
			}
		}

		// オーディオの種類
		public enum AUDIO_TYPE
		{
			/// <summary>
			/// SetVolume turns each value into the mixer parameter name "&lt;value&gt;_Volume", for
			/// example BGM becomes "BGM_Volume".
			/// </summary>
			Master,
			BGM,
			SE,
			Voice,

		}

		// オーディオのロードタイプ
		private enum SOUND_LOAD_SOURCE
		{
			/// <summary>
			/// AssetBundle paths go through ResourceManager.GetAssetBundle, and Resources paths go
			/// through Resources.LoadAsync.
			/// </summary>
			AssetBundle,
			Resources,
		}

		/// <summary>
		/// BGM
		/// </summary>
		public enum BGM
		{
			MAIN_THEMA,							// メイン
			HOME,								// ホーム
			BATTLE_01,							// バトル
			CONNECT_BATTLE_01,					// 追加
			ARENA,								// アリーナ
			GACHA01,							// ガチャ
			GACHA02,							// ガチャ演出
			GUILD,								// ギルド
			MAP,								// マップ
			BATTLE_02,							// ボス戦
			BATTLE_04,							// デュレル戦
			QUEST_CLEAR,						// クエストリザルト画面
			SHOP,								// ショップ
			OP_LOOP,							// OP
		}

		/// <summary>
		/// SE
		/// </summary>
		public enum SE
		{
			COMMON_OK,							// 共通★　決定音
			COMMON_CANCEL,						// 共通★　キャンセル音
			BATTLE_LOSE,						// 負けた時
			BATTLE_START,						// バトル魔法陣
			BATTLE_WIN,							// バトル勝利尻尾
			DAMAGE,								// バトルダメージ爆発
			DAMAGE_CRITICAL,					// バトル特大ダメージ爆発
			DEAD,								// バトル死
			ULTIMATE_BURST_START,				// オーバードライブ発動
			SKILL_OK,							// スキル発動
			BATTLE_HEAL,						// バトル回復
			ULTIMATE_BURST_OK,					// バトルゲージ最大光
			ULTIMATE_BURST_PUSH,				// UBバースト演出タイミング
			BATTLE_GET,							// バトル剣で撃破
			BATTLE_BREAK,						// 敵ブレイク時
			BATTLE_RESULT_GET,					// リザルト獲得★増える
			GACHA_JINGLE01,						// ガチャジングル
			GACHA_JINGLE02,						// ガチャジングル
			GACHA_JINGLE03,						// ガチャジングル
			GACHA_KNIFE,						// ガチャ
			ITEM_GET_JINGLE01,					// アイテム入手ジングル
			LEVELUP_SE01,						// パーティ「パパパーン！」
			LEVELUP_SE02,						// パーティ「チュイ〜ン！」
			LEVELUP_SE03,						// パーティ「しゅるる〜」

		}

		/// <summary>
		/// Resources path of the prefab that Instantiate clones. That prefab must carry a
		/// SoundPlayer component, because Resources.Load is typed to it.
		/// </summary>
		private const string SoundPlayerPrefab = "Sounds/SoundPlayer";
		/// <summary>
		/// GetVoicePath prepends this to a bare voice name, so "101_win" becomes
		/// "Additional/Voices/101_win".
		/// </summary>
		private const string VOICE_ROOT_PATH = "Additional/Voices/";
		protected static SoundPlayer instance;
		/// <summary>
		/// Creates the singleton on first access if the startup hook has not already done so, so
		/// callers never need to create it themselves.
		/// </summary>
		public static SoundPlayer Instance
		{
			get
			{
				if(instance == null)
				{
					Instantiate();
				}

				return instance;
			}
		}

		[SerializeField]
		private AudioMixer MainMixer;						// メインのミキサー
		[SerializeField]
		private AudioSource[] BackgroundMusicAudioSource;	// BGM再生用のAudioSource
		[SerializeField]
		private AudioSource SoundEffectAudioSource;			// SE再生用のAudoiSource
		[SerializeField]
		private AudioSource VoiceAudioSource;				// Voice再生用のAudoiSource

		// システム
		private Dictionary<string, AudioClip> bgmClips = new Dictionary<string, AudioClip>();	// 読み込んだ背景音楽
		/// <summary>
		/// Keyed by path, so SE values that share a path (SKILL_OK and BATTLE_HEAL) share one
		/// cached clip. Voices are stored here too, under their Additional/Voices/ paths.
		/// ResetSceneResource empties this map but leaves bgmClips alone.
		/// </summary>
		private Dictionary<string, AudioClip> audioClips = new Dictionary<string, AudioClip>();	// 読み込んだ音

		/// <summary>
		/// Either 0 or 1. It selects the active entry of BackgroundMusicAudioSource, so the
		/// crossfade needs that array to hold at least two sources.
		/// </summary>
		private int bgmIndex;			// 現在BGMが再生されているインデックス
		/// <summary>
		/// Set for the length of a crossfade and of a stop. SetBGMPostLoad and StopBGMCoroutine
		/// both spin until it clears, which keeps one transition from starting on top of another.
		/// </summary>
		private bool bgmFading = false;	// BGM切り替え中か
		private bool bgmStopping = false;	// StopBGM asked, source not stopped yet

		/// <summary>
		/// Checked by PlayOneShot and both PlaySE overloads; voices and BGM ignore it.
		/// </summary>
		public bool enabledSE = true;

		// BGM参照テーブル
		private Dictionary<BGM, SoundPath> BGM_PATHES = new Dictionary<BGM, SoundPath>()
		{
			{ BGM.MAIN_THEMA, new SoundPath("Sounds/main_thema",					SOUND_LOAD_SOURCE.Resources) },
			{ BGM.HOME, new SoundPath("Additional/Sounds/home_loop",				SOUND_LOAD_SOURCE.AssetBundle) },
			{ BGM.ARENA, new SoundPath("Additional/Sounds/arena_loop",				SOUND_LOAD_SOURCE.AssetBundle) },
			{ BGM.GACHA01, new SoundPath("Additional/Sounds/gacha_loop",			SOUND_LOAD_SOURCE.AssetBundle) },
			{ BGM.GACHA02, new SoundPath("Additional/Sounds/gacha_production_loop",	SOUND_LOAD_SOURCE.AssetBundle) },
			{ BGM.GUILD, new SoundPath("Additional/Sounds/guild_loop",				SOUND_LOAD_SOURCE.AssetBundle) },
			{ BGM.MAP, new SoundPath("Additional/Sounds/map_loop",					SOUND_LOAD_SOURCE.AssetBundle) },
			{ BGM.BATTLE_01, new SoundPath("Additional/Sounds/battle_loop1",		SOUND_LOAD_SOURCE.AssetBundle) },
			{ BGM.BATTLE_02, new SoundPath("Additional/Sounds/battle_loop2",		SOUND_LOAD_SOURCE.AssetBundle) },
			{ BGM.BATTLE_04, new SoundPath("Additional/Sounds/battle_loop4",		SOUND_LOAD_SOURCE.AssetBundle) },
			{ BGM.CONNECT_BATTLE_01, new SoundPath("Additional/Sounds/battle_loop3",SOUND_LOAD_SOURCE.AssetBundle) },
			{ BGM.QUEST_CLEAR, new SoundPath("Additional/Sounds/quest_clear",		SOUND_LOAD_SOURCE.AssetBundle) },
			{ BGM.SHOP, new SoundPath("Additional/Sounds/shop_loop",				SOUND_LOAD_SOURCE.AssetBundle) },
			{ BGM.OP_LOOP, new SoundPath("Additional/Sounds/op_loop",				SOUND_LOAD_SOURCE.AssetBundle) },
		};

		// SE参照テーブル
		private Dictionary<SE, SoundPath> SE_PATHES = new Dictionary<SE, SoundPath>()
		{
			{ SE.COMMON_OK,				new SoundPath("Sounds/s_ok",									SOUND_LOAD_SOURCE.Resources) },
			{ SE.COMMON_CANCEL, 		new SoundPath("Sounds/s_cancel",								SOUND_LOAD_SOURCE.Resources) },
			{ SE.BATTLE_LOSE, 			new SoundPath("Additional/Sounds/s_battle_lose",				SOUND_LOAD_SOURCE.AssetBundle) },
			{ SE.BATTLE_START, 			new SoundPath("Additional/Sounds/s_battle_start",				SOUND_LOAD_SOURCE.AssetBundle) },
			{ SE.BATTLE_WIN,			new SoundPath("Additional/Sounds/s_battle_win",					SOUND_LOAD_SOURCE.AssetBundle) },
			{ SE.DAMAGE,				new SoundPath("Additional/Sounds/s_battle_damage",				SOUND_LOAD_SOURCE.AssetBundle) },
			{ SE.DAMAGE_CRITICAL, 		new SoundPath("Additional/Sounds/s_battle_damage_critical",		SOUND_LOAD_SOURCE.AssetBundle) },
			{ SE.DEAD, 					new SoundPath("Additional/Sounds/s_battle_dead",				SOUND_LOAD_SOURCE.AssetBundle) },
			{ SE.ULTIMATE_BURST_START,	new SoundPath("Additional/Sounds/s_battle_burst",				SOUND_LOAD_SOURCE.AssetBundle) },
			{ SE.SKILL_OK, 				new SoundPath("Additional/Sounds/s_heal",						SOUND_LOAD_SOURCE.AssetBundle) },
			{ SE.BATTLE_HEAL, 			new SoundPath("Additional/Sounds/s_heal",						SOUND_LOAD_SOURCE.AssetBundle) },
			{ SE.ULTIMATE_BURST_OK, 	new SoundPath("Additional/Sounds/s_battle_burst_max",			SOUND_LOAD_SOURCE.AssetBundle) },
			{ SE.ULTIMATE_BURST_PUSH, 	new SoundPath("Additional/Sounds/s_battle_burst_push",			SOUND_LOAD_SOURCE.AssetBundle) },
			{ SE.BATTLE_GET, 			new SoundPath("Additional/Sounds/s_battle_get",					SOUND_LOAD_SOURCE.AssetBundle) },
			{ SE.BATTLE_BREAK, 			new SoundPath("Additional/Sounds/s_battle_break",				SOUND_LOAD_SOURCE.AssetBundle) },
			{ SE.BATTLE_RESULT_GET, 	new SoundPath("Additional/Sounds/s_battle_result_get",			SOUND_LOAD_SOURCE.AssetBundle) },
			{ SE.GACHA_JINGLE01, 		new SoundPath("Additional/Sounds/gacha_jingle1",				SOUND_LOAD_SOURCE.AssetBundle) },
			{ SE.GACHA_JINGLE02, 		new SoundPath("Additional/Sounds/gacha_jingle2",				SOUND_LOAD_SOURCE.AssetBundle) },
			{ SE.GACHA_JINGLE03, 		new SoundPath("Additional/Sounds/gacha_jingle3",				SOUND_LOAD_SOURCE.AssetBundle) },
			{ SE.GACHA_KNIFE, 			new SoundPath("Additional/Sounds/s_knife",						SOUND_LOAD_SOURCE.AssetBundle) },
			{ SE.ITEM_GET_JINGLE01, 	new SoundPath("Additional/Sounds/s_itemget",					SOUND_LOAD_SOURCE.AssetBundle) },
			{ SE.LEVELUP_SE01, 			new SoundPath("Additional/Sounds/s_levelup_c",					SOUND_LOAD_SOURCE.AssetBundle) },
			{ SE.LEVELUP_SE02, 			new SoundPath("Additional/Sounds/s_levelup_p",					SOUND_LOAD_SOURCE.AssetBundle) },
			{ SE.LEVELUP_SE03, 			new SoundPath("Additional/Sounds/s_absorption",					SOUND_LOAD_SOURCE.AssetBundle) },

		};

		/// <summary>
		/// 現在流れているBGM
		/// </summary>
		public SoundPlayer.BGM currentBGM { get; private set; }

		//------------------------------------------
		// BGMの状態
		//------------------------------------------
		// マスターボリューム


		public float MasterVolume
		{
			// The backing field holds the linear value (0 to 1), while the setter pushes the
			// converted decibel value to the mixer right away.
			get{ return _MasterVolume; }
			set
			{ 
				_MasterVolume = value;
				SetVolume(AUDIO_TYPE.Master, _MasterVolume);
			}
		}
		/// <summary>
		/// バックグラウンドミュージック音量
		/// </summary>
		public float BackgroundMusicVolume
		{
			get{ return _BackgroundMusicVolume; }
			set
			{ 
				_BackgroundMusicVolume = value;
				SetVolume(AUDIO_TYPE.BGM, _BackgroundMusicVolume);
			}
		}

		/// <summary>
		/// サウンドエフェクト音量
		/// </summary>
		public float SoundEffectVolume
		{
			get{ return _SoundEffectVolume; }
			set
			{ 
				_SoundEffectVolume = value;
				SetVolume(AUDIO_TYPE.SE, _SoundEffectVolume);
			}
		}


		public float VoiceVolume
		{
			get{ return _VoiceVolume; }
			set
			{ 
				_VoiceVolume = value;
				SetVolume(AUDIO_TYPE.Voice, _VoiceVolume);
			}
		}

		/// <summary>
		/// Linear volumes as last assigned. SaveVolumeSetting writes these, not the mixer's decibel
		/// values. _MasterVolume is neither loaded nor saved.
		/// </summary>
		float _MasterVolume;
		float _BackgroundMusicVolume;
		float _SoundEffectVolume;
		float _VoiceVolume;

		/// <summary>
		/// Unity calls this once after the first scene loads. The Instance getter may also call it
		/// earlier, and the null check makes the second call a no-op.
		/// </summary>
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
		private static void Instantiate()
		{
			if (instance != null)
				return;
			instance = Instantiate(Resources.Load<SoundPlayer>(SoundPlayerPrefab));
			instance.name = "SoundPlayer";
			// Marks the clone to be kept across scene loads, so its caches and playing sources
			// survive scene changes.
			DontDestroyOnLoad(instance.gameObject);
		}

		private void Awake()
		{
			// Every volume setter writes to the mixer, so an instance without one removes its own
			// GameObject.
			if (MainMixer == null) {
				Destroy (gameObject);
				return;
			}
		}

		private void Start()
		{
			// Runs after Awake, so the mixer is known to be assigned when the stored volumes are
			// applied.
			LoadVolumeSetting();
		}

		public void ResetSceneResource()
		{
			// Only SE and voice clips are dropped; cached music is pruned separately by
			// CopySceneBGM during preload.
			audioClips.Clear();
		}

		// シーンに必要なサウンドを列挙して、事前に読み込んでおく。
		public IEnumerator PreloadSceneResource(List<BGM> _bgmList, List<SE> _seList ,List<string> _voiceList = null)
		{
			// mustLoadMax counts every requested item, and mustLoadCount is raised by each load
			// callback or by each skip. The coroutine ends once the two are equal.
			int mustLoadMax = 0;
			int mustLoadCount = 0;
			int count = 0;

			// BGMの読み込み
			List<SoundPath> bgmPaths = CopySceneBGM(_bgmList);
			// CopySceneBGM returns only the tracks not yet cached, so only those are counted and
			// loaded here.
			count = bgmPaths.Count;
			mustLoadMax += count;

			for (int i = 0; i < count; i++)
			{
				LoadAsync(bgmPaths[i],
					(string _path, AudioClip _clip) =>
					{
						// The counter rises even when the clip is null, so a failed load still
						// lets the wait finish.
						if (_clip != null && !bgmClips.ContainsKey(_path))
							bgmClips.Add(_path, _clip);

						mustLoadCount++;
					}
				);
			}

			// SEの読み込み
			if (_seList!=null)
			{
				count = _seList.Count;
				mustLoadMax += count;

				for (int i = 0; i < count; i++)
				{
					SoundPath soundPath = GetPath(_seList[i]);

					// Already-cached clips are counted at once. If the list repeats an uncached
					// SE, both entries start a load, and the second callback skips the Add but
					// still counts.
					if (!audioClips.ContainsKey(soundPath.path))
						LoadAsync(soundPath,
						(string _path, AudioClip _clip) =>
						{
							if (_clip != null && !audioClips.ContainsKey(_path))
								audioClips.Add(_path, _clip);

							mustLoadCount++;
						}
					);
					else
						mustLoadCount++;
				}
			}
			//voice
			if (_voiceList!=null)
			{
				count = _voiceList.Count;
				mustLoadMax += count;
				for (int i = 0; i < count; i++)
				{
					string path = GetVoicePath(_voiceList[i]);
					// Voices that ResourceManager does not know are counted as done without
					// loading, so a missing voice never stalls the scene.
					if (!Singleton<ResourceManager>.Instance.IsExist(path))
					{
						mustLoadCount++;
						continue;
					}
					
					if (!audioClips.ContainsKey(path))
						LoadAssetBundle(path, 
							(string _path, AudioClip _clip) =>
							{
								if (_clip != null && !audioClips.ContainsKey(_path))
								{
									audioClips.Add(_path, _clip);
								}

								mustLoadCount++;
							}
						);
					else
						mustLoadCount++;
				}
			}

			// 待機
			while (mustLoadCount < mustLoadMax)
			{
				// Polls once per frame until every started load has reported back through its
				// callback.
				yield return null;
			}
		}

		/// <summary>
		/// Rebuilds bgmClips so it keeps only the listed tracks that are already loaded, and
		/// returns the listed tracks that still need loading. Example: with HOME cached and the
		/// list [MAP], the cache becomes empty and [MAP] is returned. A null list leaves the cache
		/// untouched and returns an empty list.
		/// </summary>
		private List<SoundPath> CopySceneBGM(List<BGM> _bgmList)
		{
			int listCount = 0;
			Dictionary<string, AudioClip> _bgmClips = new Dictionary<string, AudioClip>();
			List<SoundPath> noLoaded = new List<SoundPath>();

			if (_bgmList != null)
			{
				listCount = _bgmList.Count;

				for (int i = 0; i < listCount; i++)
				{
					SoundPath soundPath = GetPath(_bgmList[i]);
					string path = soundPath.path;

					if (bgmClips.ContainsKey(path))
					{
						_bgmClips.Add(path, bgmClips[path]);
					}
					else
					{
						noLoaded.Add(soundPath);
					}
				}

				// 遷移シーンで使われないBGMIはコピーしない
				bgmClips = _bgmClips;
			}

			return noLoaded;
		}


		/// <summary>
		/// オーディオロード
		/// </summary>
		/// <param name="_soundPath"></param>
		/// <param name="_postLoadAction"></param>
		private void LoadAsync(SoundPath _soundPath, UnityAction<string, AudioClip> _postLoadAction)
		{
			// Routes the request by the table's declared source; both branches report through the
			// same (path, clip) callback.
			if (_soundPath.loadSource == SOUND_LOAD_SOURCE.AssetBundle)
			{
				LoadAssetBundle(_soundPath.path, _postLoadAction);
			}
			else
			{
				StartCoroutine(LoadResourceAsync(_soundPath.path, _postLoadAction));
			}
		}

		/// <summary>
		/// A bare path string is always treated as an asset-bundle path.
		/// </summary>
		private void LoadAsync(string _soundPath, UnityAction<string, AudioClip> _postLoadAction)
		{
			LoadAssetBundle(_soundPath, _postLoadAction);
		}

		private IEnumerator LoadResourceAsync(string _path, UnityAction<string, AudioClip> _postLoadAction)
		{
			
			// Polls the request each frame rather than yielding on it, then hands the result on.
			ResourceRequest clipOp = Resources.LoadAsync(_path);

			while (!clipOp.isDone)
			{
				yield return null;
			}

			// The result is null when nothing loaded or the asset is not an AudioClip, and callers
			// check for that null.
			AudioClip clip = clipOp.asset as AudioClip;
            _postLoadAction(_path,clip);
		}

		private void LoadAssetBundle(string _path, UnityAction<string, AudioClip> _postLoadAction)
		{
			// The callback receives the requested path back, so cache keys match the lookup keys
			// used before the load.
			Singleton<ResourceManager>.Instance.GetAssetBundle(_path, AssetType.COMMON, true
			, (Object _res) =>
			{
				AudioClip _clip = _res as AudioClip;
				_postLoadAction(_path, _clip);
			});
		}

		private SoundPath GetPath(BGM _bgm)
		{
			// The dictionary indexer throws for a value without a table entry. Every current enum
			// value has one, so a new enum value needs a matching entry.
			return BGM_PATHES[_bgm];
		}

		private SoundPath GetPath(SE _se)
		{
			return SE_PATHES[_se];
		}

		private string GetVoicePath(string name)
		{
			return VOICE_ROOT_PATH + name;

		}	

		// BGM設定
		public void SetBGM(BGM _bgm)
		{
			// Recorded before any loading, so currentBGM names the requested track even while its
			// clip is still loading or if that load fails.
			currentBGM = _bgm;

			SoundPath soundPath = GetPath(_bgm);
			string path = soundPath.path;

			// For an uncached track, playback starts from the load callback, and only by the
			// callback that actually adds the clip. If the same track is requested twice before it
			// loads, the later callback finds the key and plays nothing.
			if (!bgmClips.ContainsKey(path))
			{
				LoadAsync(soundPath,
					(string _path, AudioClip _clip) =>
					{
						if (_clip != null && !bgmClips.ContainsKey(_path))
						{
							bgmClips.Add(_path, _clip);
							StartCoroutine(SetBGMPostLoad(_clip));
						}
					}
				);
			}
			else
			{
				// Only the active source is compared, so asking for the track that is already
				// playing does nothing, even while a fade is underway, unless a stop is pending.
				if (!bgmStopping && BackgroundMusicAudioSource[bgmIndex].clip == bgmClips[path])
				{
					return;	// 既に再生中
				}

				// Hands off to a coroutine so the switch can wait for a running fade or stop to
				// finish first.
				StartCoroutine(SetBGMPostLoad(bgmClips[path]));
			}
		}

		private IEnumerator SetBGMPostLoad(AudioClip _clip)
		{
			// Waits out any crossfade or stop in progress. After a stop, the active source has
			// been cleared, so the next branch plays the clip directly.
			while (bgmFading)
			{
				yield return null;
			}

			// 再生が始まっていない場合はそのまま再生
			if (!BackgroundMusicAudioSource[bgmIndex].isPlaying || BackgroundMusicAudioSource[bgmIndex].clip == null)
			{
				// With nothing audible on the active source, the clip starts at full volume with
				// no fade.
				BackgroundMusicAudioSource[bgmIndex].clip = _clip;
				BackgroundMusicAudioSource[bgmIndex].volume = 1f;
				PlayBGM(bgmIndex);
			}
			else
			{
				// フェードアウト　・フェードイン
				bgmFading = true;
				// Duration in seconds shared by the outgoing and incoming fades, and by the wait
				// before cleanup.
				float fadeTime = 1f;

				StartCoroutine(FadeBGM(false, fadeTime, bgmIndex));
				// Flips between the two sources: the old index fades out while the new one is
				// loaded, started at volume 0 and faded in, with both fades running together.
				bgmIndex = (bgmIndex == 0) ? 1 : 0;
				BackgroundMusicAudioSource[bgmIndex].volume = 0f;
				BackgroundMusicAudioSource[bgmIndex].clip = _clip;
				PlayBGM(bgmIndex);
				StartCoroutine(FadeBGM(true, fadeTime, bgmIndex));

				// Both fade coroutines run for about fadeTime, so this wait covers them before the
				// old source is cleared.
				yield return new WaitForSeconds(fadeTime);

				// Recomputes the previous index from the new bgmIndex, clearing the faded-out
				// source so the next switch starts from a clean spare.
				BackgroundMusicAudioSource[(bgmIndex == 0) ? 1 : 0].clip = null;
				bgmFading = false;
			}

			yield break;
		}


		// BGM時間によるフェードイン・アウト
		private IEnumerator FadeBGM(bool _isIn, float _fadeTime, int _index)
		{
			float time = 0;

			// Volume is linear in elapsed time. For example, with a 1-second fade and 0.4-second
			// frames, a fade-in sets 0.4, 0.8 and then 1.2, which is clamped to 1. A fade-out
			// clamps the overshoot to 0.
			while (time < _fadeTime)
			{
				time += Time.deltaTime;

				float volume = 0f;
				if (_isIn)
					volume = time/_fadeTime;
				else
					volume = 1f - time/_fadeTime;

				BackgroundMusicAudioSource[_index].volume = Mathf.Clamp(volume, 0f, 1f);

				yield return null;
			}
		}

		/// <summary>
		/// サウンドを鳴らしてオーディオAPIをセットし始める。
		/// </summary>
		/// <param name="_index"></param>
		private void PlayBGM(int _index)
		{
			// Kept as its own method so both the direct-start branch and the crossfade branch
			// start sources the same way.
			BackgroundMusicAudioSource[_index].Play();
		}

		/// <summary>
		/// BGMの再生を停止。
		/// </summary>
		public void StopBGM()
		{
			// Raised at once, before the fade begins, so a SetBGM for the same track made during
			// the stop is not skipped as already playing.
			bgmStopping = true;
			StartCoroutine(StopBGMCoroutine());
		}

		private IEnumerator StopBGMCoroutine()
		{
			// もし、フェード中であれば終了するのを待つ。
			while (bgmFading)
			{
				yield return null;
			}

			// Held for the whole fade-out, so a SetBGMPostLoad queued meanwhile waits and then
			// finds the source stopped and cleared.
			bgmFading = true;

			// Waits for the full one-second fade-out before stopping and clearing the active
			// source.
			yield return StartCoroutine(FadeBGM(false, 1f, bgmIndex));
			BackgroundMusicAudioSource[bgmIndex].Stop();
			BackgroundMusicAudioSource[bgmIndex].clip = null;
			bgmStopping = false;
			bgmFading = false;
		}

		/// <summary>
		/// SEの再生。環境音とかは他の処理が入ると思うので、ここではワンショットのみ。
		/// </summary>
		/// <param name="_se"></param>
		private void PlayOneShot(SE _se)
		{
			// Unlike PlaySE, this path skips the ResourceManager existence check and plays through
			// the shared source's PlayOneShot, so overlapping effects need no extra components.
			if (!enabledSE)
				return;
			
			SoundPath soundPath = GetPath(_se);
			string path = soundPath.path;

			if (!audioClips.ContainsKey(path))
			{
				LoadAsync(soundPath,
					(string _path, AudioClip _clip) =>
					{

						if (_clip != null && !audioClips.ContainsKey(_path))
						{
							audioClips.Add(_path, _clip);
							// Plays only when this callback is the one that caches the clip; a
							// concurrent load of the same effect stays silent.
							SoundEffectAudioSource.PlayOneShot(_clip);
						}
					}
				);

				// ここからロードが入って、再生が少し遅れるので、UI周りは初期ロート時に必ず読んで感じにした。
			}
			else
			{
				SoundEffectAudioSource.PlayOneShot(audioClips[path]);
			}
		}

		/// <summary>
		/// 「決定」ボタンのSE
		/// </summary>
		public void PlayButtonOK()
		{
			PlayOneShot(SE.COMMON_OK);
		}

		/// <summary>
		/// 「戻る」ボタンのSE
		/// </summary>
		public void PlayButtonCancel()
		{
			PlayOneShot(SE.COMMON_CANCEL);
		}

		/// <summary>
		/// キャラがしゃべるので、ターゲットが指定できる。
		/// </summary>
		public void PlaySE(SE _se, GameObject _target = null)
		{
			// Each play gets its own temporary AudioSource through PlaySEPostLoad, unlike
			// PlayOneShot.
			if (!enabledSE)
				return;
			SoundPath soundPath = GetPath(_se);
			string path = soundPath.path;

			// アセットバンドルにはいってなかったらアウト
			if (!Singleton<ResourceManager>.Instance.IsExist(path))
			{
				// Returns silently when ResourceManager does not report the path, including for
				// effects whose table source is Resources.
				return;
			}

			if (audioClips.ContainsKey(path))
			{
				PlaySEPostLoad(audioClips[path], _target);
			}
			else
			{
				LoadAsync(soundPath,
					(string _path, AudioClip _clip) =>
					{
						// Clips loaded for a target are played but not cached, so each targeted
						// play of an uncached effect loads again.
						if (_clip != null && !audioClips.ContainsKey(_path))
						{
							// 鳴らす音が明らかだり、絶対わかっている場合はキャッシュする。
							if (_target == null)
								audioClips.Add(_path, _clip);

							PlaySEPostLoad(_clip, _target);
						}
					}
				);
			}
		}
		
		/// <summary>
		/// Takes a raw asset-bundle path instead of an enum, with the same existence check, caching
		/// and playback rules as the enum overload.
		/// </summary>
		public void PlaySE(string path, GameObject _target = null)
		{
			if (!enabledSE)
				return;

			// アセットバンドルにはいってなかったらアウト
			if (!Singleton<ResourceManager>.Instance.IsExist(path))
			{
				return;
			}

			if (audioClips.ContainsKey(path))
			{
				PlaySEPostLoad(audioClips[path], _target);
			}
			else
			{
				LoadAsync(path,
					(string _path, AudioClip _clip) =>
					{
						if (_clip != null && !audioClips.ContainsKey(_path))
						{
							// 鳴らす音が明らかだり、絶対わかっている場合はキャッシュする。
							if (_target == null)
								audioClips.Add(_path, _clip);

							PlaySEPostLoad(_clip, _target);
						}
					}
				);
			}
		}
		
		/// <summary>
		/// Adds a fresh AudioSource per call, on the target or on the shared SE object, and copies
		/// the SE source's mixer group so the SE volume slider still applies.
		/// </summary>
		private void PlaySEPostLoad(AudioClip _clip, GameObject _target)
		{
			AudioSource audioSource;

			// ターゲットが指定された場合はもう対象にAudioSourceをつけておく
			if (_target != null)
			{
				audioSource = _target.AddComponent<AudioSource>();
			}
			else
			{
				audioSource = SoundEffectAudioSource.gameObject.AddComponent<AudioSource>();
			}

			audioSource.outputAudioMixerGroup = SoundEffectAudioSource.outputAudioMixerGroup;
			audioSource.playOnAwake = false;
			audioSource.clip = _clip;
			audioSource.Play();

			// 削除待ち
			StartCoroutine(WaitForSoundEffectEnd(audioSource));
		}

		private IEnumerator WaitForSoundEffectEnd(AudioSource audioSource)
		{
			// The null checks use Unity's destroyed-object test, so a target destroyed
			// mid-playback ends the loop without error.
			while (audioSource != null && audioSource.isPlaying)
			{
				yield return null;
			}

			if (audioSource != null)
			{
				audioSource.clip = null;
				// Only the temporary component is removed; the target GameObject stays.
				Destroy(audioSource);
			}
		}


		/// <summary>
		/// ビス・ハルの音声
		/// </summary>
		/// <param name="_voiceName"></param>
		/// <param name="_target"></param>
		public void PlayVoice(string _voiceName,  GameObject _target)
		{
			// The name is a bare file name; GetVoicePath adds the voice folder, and the voice is
			// skipped if ResourceManager lacks it.
			string path = GetVoicePath(_voiceName);

			// アセットバンドルにはいってなかったらアウト
			if (!Singleton<ResourceManager>.Instance.IsExist(path))
			{
				return;
			}

			if (audioClips.ContainsKey(path))
			{
				PlayVoicePostLoad(audioClips[path], _target);
			}
			else
			{
				LoadAssetBundle(path,
					(string _path, AudioClip _clip) =>
					{
						if (_clip != null && !audioClips.ContainsKey(_path))
						{
							// 鳴らす音が明らかだり、絶対わかっている場合はキャッシュする。
							if (_target == null)
								audioClips.Add(_path, _clip);

							PlayVoicePostLoad(_clip, _target);
						}
					}
				);
			}
		}

		private void PlayVoicePostLoad(AudioClip _clip, GameObject _target)
		{
			AudioSource audioSource = null;

			// ターゲットが指定された場合はもう対象にAudioSourceをつけておく
			if (_target != null)
			{
				audioSource = _target.AddComponent<AudioSource>();
			}
			else
			{
				// Untargeted voices reuse one AudioSource on the voice object instead of adding a
				// new one each time.
				audioSource = VoiceAudioSource.gameObject.GetComponent<AudioSource>();
				if (audioSource == null)
				{
					audioSource = VoiceAudioSource.gameObject.AddComponent<AudioSource>();
				}
			}

			audioSource.outputAudioMixerGroup = VoiceAudioSource.outputAudioMixerGroup;
			audioSource.playOnAwake = false;
			// Stops the current line first, so a new untargeted voice replaces the previous one
			// instead of overlapping it.
			if ( audioSource.isPlaying )
			{
				audioSource.Stop();
			}
			audioSource.clip = _clip;
			audioSource.Play();

			// Only the per-target components are temporary; the shared voice source is kept for
			// reuse.
			if (_target != null)
			{
				// 削除待ち
				StartCoroutine(WaitForSoundEffectEnd(audioSource));
			}
		}
		public void StopVoice()
		{
			// Acts on VoiceAudioSource only; voices playing on target objects keep playing.
			VoiceAudioSource.Stop();
			VoiceAudioSource.clip = null;
		}

		public void PlayCharacterVoice(int _characterId, CharacterConst.VoiceType _type, bool _isMaxEvolution = false,GameObject _target = null)
		{
			// Builds "<id><suffix>". Random.Range on ints excludes its upper bound, so Range(1, 3)
			// gives 1 or 2. For example, id 101 with ATTACK gives "101_hit_1" or "101_hit_2".
			int voiceVatiation = 0;
			string characterVoiceFile = _characterId.ToString();

			switch(_type)
			{
			case CharacterConst.VoiceType.ATTACK:
				voiceVatiation = UnityEngine.Random.Range(1, 3);
				characterVoiceFile += "_hit_" + voiceVatiation;
				break;
			case CharacterConst.VoiceType.ACTION_SKILL:
				voiceVatiation = UnityEngine.Random.Range(1, 3);
				characterVoiceFile += "_skill_" + voiceVatiation;
				break;
			case CharacterConst.VoiceType.BURST:
				characterVoiceFile += "_burst";
				break;
			case CharacterConst.VoiceType.WIN:
				characterVoiceFile += "_win";
				break;
			case CharacterConst.VoiceType.CONNECT_JOIN:
				characterVoiceFile += "_join";
				break;
			case CharacterConst.VoiceType.PARTY_JOIN:
				characterVoiceFile += "_add";
				break;
			case CharacterConst.VoiceType.EVOLUSION:
				characterVoiceFile += "_up";
				break;
			case CharacterConst.VoiceType.HOME:
			case CharacterConst.VoiceType.CHARA:
				if (_isMaxEvolution)
				{
					// Max evolution draws 1 to 5, where a draw of 5 becomes "_home_max"; otherwise
					// the draw is 1 to 4, so "_home_max" never occurs.
					voiceVatiation = UnityEngine.Random.Range(1, 6);
				}
				else
				{
					voiceVatiation = UnityEngine.Random.Range(1, 5);
				}
				if (voiceVatiation <= 4)
				{
					characterVoiceFile += "_home_" + voiceVatiation;
				}
				else
				{
					characterVoiceFile += "_home_max";
				}
				break;
			case CharacterConst.VoiceType.CHARA_GET:
				characterVoiceFile += "_get";
				break;
			default:
				// Unlisted voice types play nothing.
				return;
			}

			// Goes through Instance rather than this, which is the same object while only the
			// singleton exists.
			SoundPlayer.Instance.PlayVoice(characterVoiceFile, _target);
		}


		//------------------------------------------------------
		// ミキサー音量
		//------------------------------------------------------
		private void SetVolume(AUDIO_TYPE type, float value)
		{
			string param = string.Empty;

			switch (type)
			{
			case AUDIO_TYPE.Master:
				param = "Master";
				break;
			case AUDIO_TYPE.BGM:
				param = "BGM";
				break;
			case AUDIO_TYPE.SE:
				param = "SE";
				break;
			case AUDIO_TYPE.Voice:
				param = "Voice";
				break;
			default:
				return;
			}

			float volume;

			// Maps linear volume to decibels as 33.22 × log10(v). For example, v = 1 gives 0 dB
			// and v = 0.5 gives about −10 dB, so each halving lowers the level by about 10 dB.
			// Values above 1 are clamped to 0 dB.
			if (value > 0)
			{
				// 対数的に音量を変化
				volume = 33.22f * Mathf.Log10(Mathf.Clamp(value, 0f, 1f));
			}
			else
			{
				// 1が閾値
				volume = -80.0f;
			}
			
			// The parameter name must match an exposed parameter on MainMixer, such as
			// "SE_Volume".
			MainMixer.SetFloat(param + "_Volume", volume);

		}


		[System.Obsolete]
		private float GetVolume (AUDIO_TYPE type)
		{
			string param = string.Empty;
			
			switch (type) {
			case AUDIO_TYPE.Master:
				param = "Master";
				break;
			case AUDIO_TYPE.BGM:
				param = "BGM";
				break;
			case AUDIO_TYPE.SE:
				param = "SE";
				break;
			case AUDIO_TYPE.Voice:
				param = "Voice";
				break;
			default:
				return 0f;
			}
			
			float volume;
			
			MainMixer.GetFloat(param + "_Volume", out volume);
			
			// Converts the mixer's decibel reading as 2^(dB/10). For example, 0 dB gives 1 and −10
			// dB gives 0.5.
			return Mathf.Pow(2f, volume / 10f);
		}

		public void LoadVolumeSetting()
		{
			// Assigning through the properties pushes each value to the mixer. A missing key
			// defaults to 1, which is 0 dB.
			BackgroundMusicVolume 	= EncryptedPlayerPrefs.GetFloat ("background_music_volume",1f);
			SoundEffectVolume		= EncryptedPlayerPrefs.GetFloat ("sound_effect_music_volume",1f);
			VoiceVolume				= EncryptedPlayerPrefs.GetFloat ("voice_volume",1f);
		}
		
		public void SaveVolumeSetting()
		{
			// Stores the linear fields under the same keys that LoadVolumeSetting reads. Save() is
			// called after all three are set.
			EncryptedPlayerPrefs.SetFloat ("background_music_volume", _BackgroundMusicVolume);
			EncryptedPlayerPrefs.SetFloat ("sound_effect_music_volume", _SoundEffectVolume);
			EncryptedPlayerPrefs.SetFloat ("voice_volume", _VoiceVolume);
			EncryptedPlayerPrefs.Save ();
		}
	}
}
