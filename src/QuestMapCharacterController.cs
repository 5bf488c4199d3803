/*
 * Loads a 3D character model for the quest map and keeps it animating. GenerateCharacter replaces
 * any current actor and loads the model's asset bundle. In the load callback it creates the actor,
 * faces it to the render camera, and starts a coroutine on main that plays a random animation
 * every 8 to 10 seconds. loadRequestId tags each load, so a callback from an older request or from
 * after Dispose is ignored. SetMain must run before GenerateCharacter, because the camera and the
 * coroutine host come from it.
 */
using System.Collections;

using UnityEngine;

namespace Saga
{
    public class QuestMapCharacterController : System.IDisposable
    {
        QuestMapMain main;
        Camera characterRenderCamera;
        Actor actor;
        Coroutine animationChangeCoroutine;
        int characterId = 101001;
        bool isReady;
        int loadRequestId;
        public bool ready { get { return this.isReady; } }

        public QuestMapCharacterController()
        {
            // Registers with SceneManager as a disposable, so Dispose can run from there.
            SceneManager.Instance.SetDisposable(this);
        }

        /// <summary>
        /// Returns early when the same character is already shown. Otherwise it disposes the old
        /// actor and stops its coroutine. If the character is not in the holder, Dispose runs and
        /// ready stays false.
        /// </summary>
        public void GenerateCharacter(int _characterId = 101001)
        {
            if (this.actor != null)
            {
                if ((this.actor.model as CharacterBaseModel).id == _characterId) return;
                this.actor.Dispose();
                this.actor = null;
                if (this.animationChangeCoroutine != null) this.main.StopCoroutine(this.animationChangeCoroutine);
            }
            this.characterId = _characterId;
            // Incremented before the load starts. If two calls in a row take ids 5 and 6, only the
            // callback holding 6 builds an actor.
            int requestId = ++this.loadRequestId;
            Character chara = GameManager.Instance.charactersHolder.Get(this.characterId);
            if (chara == null)
            {
                this.Dispose();
                return;
            }
            string path = Character.GetModelPrefabPath(chara.characterId, chara.DisplayLevel);
            Singleton<ResourceManager>.Instance.GetAssetBundle(path, AssetType.COMMON, false, delegate(Object loaded)
            {
                if (requestId != this.loadRequestId) return;
                this.actor = Actor.CreateCharacterBase(null, chara, true);

                var controller = this.actor.controller as CharacterBaseController;
                controller.model.SetPosition(60f, 0f, 0f);
                controller.model.SetPreviewMode();
                controller.model.SetScale(GameManager.Instance.master.CharacterOffsetMaster.Data.GetCharacterOffset(controller.model.id).QuestMapModelScale);
                
                controller.view.SetShadowActive(false);

                controller.view.SetHomeWait(true);
                controller.view.CameraMoveFront(this.characterRenderCamera, controller.model.info.aviation, 5f, Vector3.up * 0.5f);
                controller.model.SetLookAt(57f, 0f, 10f);
                controller.view.notify.AddListener(this);
                this.animationChangeCoroutine = this.main.StartCoroutine(this.AnimatinArbitrarily());

                var animator = this.actor.view.GetComponent<Animator>();
                // When the animator has a win-loop state, its update adds frame time and, after 2
                // seconds, switches the model to WIN_END and resets the timer.
                var CharacterBaseStateWinLoop = animator.GetBehaviour<CharacterBaseStateWinLoop>();
                if (CharacterBaseStateWinLoop != null)
                {
                    CharacterBaseStateWinLoop.SetOnStateUpdateAction(delegate() 
                    {
                        CharacterBaseStateWinLoop.timer += UnityEngine.Time.deltaTime;
                        if (CharacterBaseStateWinLoop.timer >= 2f)
                        {
                            var model = this.actor.model as CharacterBaseModel;
                            model.SetAnimation(CharacterConst.CharacterState.WIN_END);
                            CharacterBaseStateWinLoop.timer = 0f;
                        }
                    });

                }

                // ready turns true only after the actor exists and is fully configured.
                this.isReady = true;
            }); 
        }

		public void CharacterAnimation()
		{
            CharacterConst.CharacterState[] characterStateList = null;
            characterStateList = new CharacterConst.CharacterState[]{
                CharacterConst.CharacterState.AUTO_01,
                CharacterConst.CharacterState.WIN,
            };
            var controller = (this.actor.controller as CharacterBaseController);
            // Integer Random.Range excludes its upper bound, so AUTO_01 and WIN are each picked
            // with equal chance.
            controller.model.SetAnimation(characterStateList[Random.Range(0, characterStateList.Length)]);
		}

        /// <summary>
        /// Loops until main stops it. After each wait of 8 to 10 seconds, it skips the pick while
        /// the model is moving or not idle, so a new animation starts only from idle.
        /// </summary>
        IEnumerator AnimatinArbitrarily()
        {
            var model = (this.actor.controller as CharacterBaseController).model;
            while (true)
            {
                var waitTime = Random.Range(8f, 10f);
                yield return new WaitForSeconds(waitTime);
                if (model.IsMove()) continue;
                if (!model.IsIdle()) continue;
                CharacterAnimation();
            }
        }

        public void SetMain(QuestMapMain _main, Camera _characterRenderCamera)
        {
            this.main = _main;
            this.characterRenderCamera = _characterRenderCamera;
        }

        public void Dispose()
        {
            if (this.actor != null)
            {
                this.actor.Dispose();
                this.actor = null;
                if (this.animationChangeCoroutine != null) this.main.StopCoroutine(this.animationChangeCoroutine);
            }
            // Bumping the id makes any pending load callback return without creating an actor.
            this.loadRequestId++;
            this.isReady = false;
        }
    }
}
