/*
 * Runs the evolution and release (unlock) requests for a character and plays their effects when
 * the server accepts them. Awake registers this object's packet handler with the network and
 * passes itself to the scene manager through SetDisposable, and Dispose unregisters that handler.
 * Evolution and Release disable the back key, show loading and start a coroutine that waits for
 * the effect UI prefabs, stores a completion closure in a field and then sends the request packet.
 * The matching Receive method, dispatched by packet event id, runs the stored closure on success
 * and hides loading; on failure it hides loading, restores the back key and returns POPUP_FAILURE.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga.Characters
{
	public class EvolutionUIView : MonoBehaviour, System.IDisposable
    {
        #region SerializeFields
        /// <summary>
        /// Told through OnEvolution after both a successful evolution and a successful release.
        /// </summary>
        [SerializeField] private CharactersUIViewModel viewModel;
        /// <summary>
        /// Container for the item icon; SetEvolutionItem destroys its children before adding a new
        /// icon, so repeated calls leave one icon.
        /// </summary>
        [SerializeField] private RectTransform itemIcon;
        [SerializeField] private Text amountText;
        #endregion

        #region Variables

        /// <summary>
        /// Created in Awake and kept so that Dispose unregisters the same handler instance.
        /// </summary>
        private SessionBase.EventHandler packetDispatchHandler;

        /// <summary>
        /// Assigned by SendEvolutionCoroutine and run by ReceiveEvolution; it is reset to null
        /// before the lambda is added, so a closure from an earlier request is not run as well.
        /// </summary>
        private System.Action evolutionedAction;
        /// <summary>
        /// Assigned by SendReleaseCoroutine in the same way and run by ReceiveRelease only when it
        /// is non-null.
        /// </summary>
        private System.Action releasedAction;
        #endregion

        #region Job Transition

        private void Awake()
        {
            packetDispatchHandler = Network.Instance.GetPacketHandler(this);
            Network.Instance.RegisterPacketHandler(packetDispatchHandler);

            SceneManager.Instance.SetDisposable(this);
        }

        #endregion
        #region UIController

        /// <summary>
        /// Set Information to UI of evolution item.
        /// </summary>
        /// <param name="_characterId">Character identifier.</param>
        public void SetEvolutionItem(int _characterId)
		{
			Character chara = GameManager.Instance.charactersHolder.Get(_characterId, false);
            
            int needAmount = chara.GetNeedEvolutionItemAmount();
            Item item = GameManager.Instance.itemHolder.Get( Character.GetEvolutionItemId(_characterId));
            int haveAmount = item.amount;
            // Shows the owned count over the required count; with 3 owned and 5 needed the text
            // reads "3/5".
            amountText.text = string.Format("{0}/{1}", haveAmount, needAmount);

            // Delete existing icon
            foreach( Transform child in itemIcon.transform)
            {
            	// Destroy takes effect at the end of the frame, so for that frame the old icon
            	// still sits beside the new one.
            	Destroy(child.gameObject);
            }
            ItemIcon icon = ItemHelper.CreateIcon( item, ItemIcon.DefineParts.NONE, true);
            icon.ChangeScale( new Vector3( 0.6f, 0.6f, 0.6f));
            // Passing false keeps the icon's local values instead of its world position, so the
            // 0.6 scale set above stays relative to the container.
            icon.transform.SetParent(itemIcon, false);
        }

        /// <summary>
        /// Execution evolution
        /// </summary>
        public void Evolution(int _characterId)
        {
        	// If the lookup returns null, no request is sent, and the back key and loading
        	// indicator are left unchanged.
        	Character character = GameManager.Instance.charactersHolder.Get( _characterId);
            if (character != null)
            {
                SendEvolution(character);
            }
        }
        #endregion

        #region NetWork

        /// <summary>
        /// Send Evolution Request
        /// </summary>
        /// <param name="_chara">Chara.</param>
        private void SendEvolution(Character _chara)
        {
            // The back key is turned back on in ReceiveEvolution on failure, or in the effect's
            // completion callback on success.
            SceneManager.Instance.EnableBackKeyEvent(false);
            LoadingManager.Instance.ShowLoading();

            StartCoroutine(SendEvolutionCoroutine(_chara));
        }
        
        private IEnumerator SendEvolutionCoroutine(Character _chara)
        {
            string uiAsseetPath = "Additional/UI/Characters/CharacterEvolutionUI";
            string frontUiAsseetPath = "Additional/UI/Characters/CharacterEvolutionFrontUI";
            GameObject characterEvolutionUI = null,characterEvolutionFrontUI = null;
            // The bundle loads asynchronously; its callback fetches the prefab into the local
            // variable, and the loop below yields each frame until it is set. If Fetch yields
            // null, the coroutine keeps waiting and the request is never sent.
            Singleton<ResourceManager>.Instance.GetAssetBundle(uiAsseetPath, AssetType.COMMON, true, bundle =>
                {
                    characterEvolutionUI = Singleton<ResourceManager>.Instance.Fetch(uiAsseetPath) as GameObject;
                });
            while (characterEvolutionUI == null)
            {
                yield return null;
            }
            
            // The second prefab is requested only after the first has loaded.
            Singleton<ResourceManager>.Instance.GetAssetBundle(frontUiAsseetPath, AssetType.COMMON, true, bundle =>
                {
                    characterEvolutionFrontUI = Singleton<ResourceManager>.Instance.Fetch(frontUiAsseetPath) as GameObject;
                });
            while (characterEvolutionUI == null|| characterEvolutionFrontUI ==null)
            {
                yield return null;
            }
            
            // The power read before the request becomes the popup's before value. The after value
            // is totalPower as it reads when the effect finishes.
            var temp = _chara.totalPower;
            evolutionedAction = null;
            // Runs from ReceiveEvolution on success. It hides chat and plays the evolution effect
            // on the scene object found by name. When the effect completes, it shows the grade-up
            // popup, shows chat again and re-enables the back key.
            evolutionedAction += () =>
            {
                  

                ChatRoot.Instance.ChatWindow.SetVisible(false);
                var sample = GameObject.Find("CharacterEffectionInCharacter").GetComponent<CharacterEffection>();
                sample.Play(
                    new CharacterEffectionEvolution(_chara.characterId, GameObject.Find("Main Camera").GetComponent<Camera>(),characterEvolutionUI,characterEvolutionFrontUI,GameObject.Find("EF_Evolution")
                        ),true,()=>{

                                 var  evolutionParam = GradeUpPopup.Show();
                            evolutionParam.SetEvolution(temp, _chara.totalPower, _chara,GameObject.Find("UIRoot").transform);

                            ChatRoot.Instance.ChatWindow.SetVisible(true);
                            SceneManager.Instance.EnableBackKeyEvent(true);
                });

                // These run as soon as Play has been called, without waiting for the effect to
                // finish.
                SetEvolutionItem(_chara.characterId);
                viewModel.OnEvolution(_chara.characterId);
            };
            
            // The packet is sent only after both prefabs have loaded and the closure is assigned,
            // so the response handler has everything the effect needs.
            Network.Instance.GameServer.Send2( PacketMessage.Create(
            	PacketEventId.CHARACTER_EVOLUTION,
            	new Dictionary<string, object>
            	{
            		{ "character_id", _chara.characterId },
                    { "item_id", _chara.GetEvolutionItemId()}
            	}, 30));
        }

        /// <summary>
        /// PacketEventId:CHARACTER_EVOLUTIONの受け取り口
        /// </summary>
        [PacketDispatch(PacketEventId.CHARACTER_EVOLUTION)]
        public PacketResult ReceiveEvolution(IMessage _msg)
        {
            // A failed response never plays the effect, so loading and the back key are restored
            // here instead.
            if ( !_msg.IsStateOK)
            {
                LoadingManager.Instance.HideLoading();
                SceneManager.Instance.EnableBackKeyEvent(true);
                return PacketResult.POPUP_FAILURE;
            }
            
            // SendEvolutionCoroutine assigns this closure before it sends the request that this
            // method answers.
            evolutionedAction();//演出してもらわないと進化終わらない！

            LoadingManager.Instance.HideLoading();
            return PacketResult.SUCCESS;
        }
        
        #region キャラ解放

        /// <summary>
        /// Release the Character Lock.
        /// </summary>
        /// <param name="_characterId">_character identifier.</param>
        public void Release(int _characterId) 
        {
            // Same loading and back-key handling as SendEvolution. The back key is restored on
            // failure in ReceiveRelease, or when the release effect completes.
            SceneManager.Instance.EnableBackKeyEvent(false);
            LoadingManager.Instance.ShowLoading();

            Character chara = GameManager.Instance.charactersHolder.Get(_characterId, false);

            StartCoroutine(SendReleaseCoroutine(chara));
        }
        
        private IEnumerator SendReleaseCoroutine(Character _chara)
        {
            
            string uiAsseetPath = "Additional/Gacha/CommonPrefab/GachaEffectionUI";
            GameObject  effectionUI = null;
            // Loads the gacha effect UI prefab and waits for it frame by frame before sending, as
            // in the evolution path.
            Singleton<ResourceManager>.Instance.GetAssetBundle(uiAsseetPath, AssetType.COMMON, true, bundle =>
                {
                    effectionUI = Singleton<ResourceManager>.Instance.Fetch(uiAsseetPath) as GameObject;
                });
            while (effectionUI == null)
            {
                yield return null;
            }
            
            
            releasedAction = null;
            releasedAction += () =>
            {
                // Builds a single-entry list that describes the character with is_new set, which
                // is passed to the gacha effect.
                SimpleJSON.JSONClass characterinfo = new SimpleJSON.JSONClass();

                characterinfo.Add("id", new SimpleJSON.JSONData(_chara.characterId));
                characterinfo.Add("is_new", new SimpleJSON.JSONData(true));
                characterinfo.Add("type", new SimpleJSON.JSONData(4));
                characterinfo.Add("star", new SimpleJSON.JSONData(_chara.initStar));
                characterinfo.Add("rarity", new SimpleJSON.JSONData(GachaUIView.RARITY_R));

                SimpleJSON.JSONClass infotmp = new SimpleJSON.JSONClass();
                infotmp.Add(characterinfo);

                var sample  = new CharacterEffectionGacha(0, GameObject.Find("Main Camera").GetComponent<Camera>(), effectionUI, infotmp);
                var eff = GameObject.Find("CharacterEffectionInCharacter").GetComponent<CharacterEffection>();
                // The effect camera's pose is saved here and restored in the completion callback,
                // because FixEffectionCamera moves the camera during the effect.
                var camPos = eff.effectionCamera.transform.position;
                var camRot = eff.effectionCamera.transform.rotation;

                // Started before Play; that coroutine polls until the effect has an actor with a
                // controller.
                StartCoroutine(FixEffectionCamera(eff));
                
                eff.Play(sample,true,()=>{
                    //新規獲得演出
                    eff.effectionCamera.transform.position = camPos;
                    eff.effectionCamera.transform.rotation = camRot;
                    
                    MessageBox.Show(I18n.Instance.t("released_message", "character_list"));
                    
                    SceneManager.Instance.EnableBackKeyEvent(true);
                });

                // These run as soon as Play has been called, without waiting for the effect to
                // finish.
                SetEvolutionItem(_chara.characterId);
                viewModel.OnEvolution(_chara.characterId);

            };
            
            Network.Instance.GameServer.Send2( PacketMessage.Create(
            	PacketEventId.CHARACTER_RELEASE,
            	new Dictionary<string, object>
            	{
            		{ "character_id", _chara.characterId }
            	}, 30));
        }

        
        
        
        /// <summary>
        /// Yields each frame until the effect's actor and controller exist. It then turns the model
        /// toward a point 10 units above the camera and applies the effect scale that the offset
        /// master gives for the model id. Last, it moves the effect camera in front of the model.
        /// </summary>
        private IEnumerator FixEffectionCamera(CharacterEffection _eff)
        {
            var controller = default(CharacterBaseController);
            
            while(controller == null)
            {
                if (_eff.characterActor == null || _eff.characterActor.controller == null)
                {
                    yield return null;
                    continue;
                }
                
                controller = _eff.characterActor.controller as CharacterBaseController;
            }
            
            var cameraPos = _eff.effectionCamera.transform.position;
            controller.model.SetLookAt(cameraPos.x, cameraPos.y + 10f, cameraPos.z);
            controller.model.SetScale(GameManager.Instance.master.CharacterOffsetMaster.Data.GetCharacterOffset(controller.model.id).EffectionModelScale);
            controller.view.CameraMoveFront(_eff.effectionCamera, controller.model.info.aviation, 4.5f, new Vector3(0f, 0.7f, 0f));
        }
        
        
        /// <summary>
        /// キャラ解放の受け取り口
        /// </summary>
        [PacketDispatch(PacketEventId.CHARACTER_RELEASE)]
        public PacketResult ReceiveRelease(IMessage _msg) 
        {
            if ( !_msg.IsStateOK)
            {
                LoadingManager.Instance.HideLoading();
                SceneManager.Instance.EnableBackKeyEvent(true);
                return PacketResult.POPUP_FAILURE;
            }

            // Stays null if the release coroutine has not yet reached its send step.
            if (releasedAction != null)
            {
                releasedAction();
            }


            LoadingManager.Instance.HideLoading();
            return PacketResult.SUCCESS;
        }
        #endregion
        #endregion
        
        
        
        /// <summary>
        /// The packet handler registered in Awake stays active until this is called.
        /// </summary>
        public void Dispose()
        {
            Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
        }
    }
}
