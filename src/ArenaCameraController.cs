/*
 * Runs the arena's opening camera sequence and holds back the shared camera recentering until that
 * sequence and the first wave move are done. RunBattleStartCamera is a coroutine that pans over
 * the player side, then the rival side, then swings to the first wave. Each pan's completion
 * callback advances workSeq, which releases the matching wait loop. A touch sets isSkip, and any
 * wait loop that sees it jumps to the end state through StopBattleStartCamera. Both endings start
 * the wave phase and call WaveInit, whose NotifyWaveInit move sets workSeq to END, which
 * MoveCameraCenter requires.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{
    public class ArenaCameraController : BattleCameraController
    {
        /// <summary>
        /// Stages of the opening in order; workSeq starts at PLAYER as the enum default, and each
        /// camera move's callback steps it forward.
        /// </summary>
        private enum CAMERAWORKSEQ
        {
            PLAYER,
            RIVAL,
            ARENA,
            MOVE,
            END
        };
        private ArenaCameraController.CAMERAWORKSEQ workSeq;

        // カメラのデフォルト位置
        private Vector3 defaultPosition;

        /// <summary>
        /// Set by the first touch during the opening, and set again when the opening ends normally
        /// so later touches do nothing.
        /// </summary>
        private bool isSkip;

        private GameObject fightEffect;

        private GameObject playerName;

        private GameObject rivalName;

        /// <summary>
        /// Expects all three children to exist under UIRoot.
        /// </summary>
        public override void Init(BattleModel _model)
        {
            base.Init(_model);
            Transform transform = GameObject.Find("UIRoot").transform;
            if (transform != null)
            {
                this.fightEffect = transform.Find("Arenabattlefight").gameObject;
                this.playerName = transform.Find("PlayerName").gameObject;
                this.rivalName = transform.Find("RivalName").gameObject;
            }
        }

        /// <summary>
        /// Reaches the opening's end state at once: hides all overlays, aims at the first wave with
        /// the same angle and offset the last pan uses, shows the pause button and starts the wave
        /// phase.
        /// </summary>
        private void StopBattleStartCamera()
        {
            if (this.playerName != null)
            {
                this.playerName.SetActive(false);
            }
            if (this.rivalName != null)
            {
                this.rivalName.SetActive(false);
            }
            if (this.fightEffect != null)
            {
                this.fightEffect.SetActive(false);
            }
            Vector3 vector = this.model.GetWavePosition(0);
            this.view.Angle = new Vector2(5f, 0f);
            this.view.SetLookTargetPosition(vector + new Vector3(0f, 1f, -5f));
            GameObject pauseButton = GameObject.Find("UIRoot/HeaderArea/ButtonPause");
            if (pauseButton != null)
            {
                pauseButton.SetActive(true);
            }
            this.model.currentPhase = BattleConst.QuestBattlePhase.BATTLE_WAVE;
            this.model.WaveInit();
        }

        public override IEnumerator RunBattleStartCamera()
        {
            this.isSkip = false;
            // NotifyWaveInit later reuses this look target's y and z, so the camera returns to the
            // same height and depth.
            this.defaultPosition = this.view.GetLookTargetPosition();
            if (this.playerName != null)
            {
                this.playerName.SetActive(true);
            }
            this.view.Angle = new Vector2(-3f, 270f);
            // The look target sits one unit behind the end point, so the 1.5-second linear move
            // covers that one unit along z.
            this.view.SetLookTargetPosition(new Vector3(-22.5f, 0.95f, -1.1f));
            Vector3 moveTo = new Vector3(-22.5f, 0.95f, -0.1f);
            this.view.CameraMove(moveTo, 1.5f, "linear", delegate
            {
                this.workSeq = ArenaCameraController.CAMERAWORKSEQ.RIVAL;
            });
            // Polls once per frame until the move callback changes workSeq.
            while (this.workSeq == ArenaCameraController.CAMERAWORKSEQ.PLAYER)
            {
                if (this.isSkip)
                {
                    this.StopBattleStartCamera();
                    yield break;
                }
                yield return null;
            }
            if (this.playerName != null)
            {
                this.playerName.SetActive(false);
            }
            if (this.rivalName != null)
            {
                this.rivalName.SetActive(true);
            }
            this.view.Angle = new Vector2(-3f, 90f);
            this.view.SetLookTargetPosition(new Vector3(0f, 0.95f, -1.1f));
            moveTo = new Vector3(0f, 0.95f, -0.1f);
            this.view.CameraMove(moveTo, 1.5f, "linear", delegate
            {
                this.workSeq = ArenaCameraController.CAMERAWORKSEQ.ARENA;
            });
            while (this.workSeq == ArenaCameraController.CAMERAWORKSEQ.RIVAL)
            {
                if (this.isSkip)
                {
                    this.StopBattleStartCamera();
                    yield break;
                }
                yield return null;
            }
            SoundPlayer.Instance.PlaySE(SoundPlayer.SE.BATTLE_START, null);
            if (this.rivalName != null)
            {
                this.rivalName.SetActive(false);
            }
            if (this.fightEffect != null)
            {
                this.fightEffect.SetActive(true);
            }
            Vector3 vector = this.model.GetWavePosition(0);
            this.view.Angle = new Vector2(5f, 0f);
            // The look target and the move destination are the same point, one unit above and five
            // in front of the wave position.
            moveTo = vector + new Vector3(0f, 1f, -5f);
            this.view.SetLookTargetPosition(moveTo);
            this.view.CameraMove(moveTo, 1.5f, "easeOutExpo", delegate
            {
                this.workSeq = ArenaCameraController.CAMERAWORKSEQ.MOVE;
            });
            while (this.workSeq == ArenaCameraController.CAMERAWORKSEQ.ARENA)
            {
                if (this.isSkip)
                {
                    this.StopBattleStartCamera();
                    yield break;
                }
                yield return null;
            }
            // Marks the opening as consumed so TouchPointerDown ignores further touches.
            this.isSkip = true;
            if (this.fightEffect != null)
            {
                this.fightEffect.SetActive(false);
            }
            GameObject gameObject = GameObject.Find("UIRoot/HeaderArea/ButtonPause").gameObject;
            if (gameObject != null)
            {
                gameObject.SetActive(true);
            }
            this.model.currentPhase = BattleConst.QuestBattlePhase.BATTLE_WAVE;
            this.model.WaveInit();
            yield break;
        }

        /// <summary>
        /// Moves to the current wave's x while keeping the default y and z, over a time scaled by
        /// distance: a 40-unit gap gives 40 / 20 = 2, then 5.5 * 2 = 11 seconds. The first wave
        /// always takes 1 second. This move's callback sets workSeq to END.
        /// </summary>
        public override void NotifyWaveInit()
        {
            Vector3 nowWavePosition = this.model.GetNowWavePosition();
            float duration = Vector3.Distance(this.view.GetLookTargetPosition(), nowWavePosition) / 20f;
            Vector3 vector = this.defaultPosition;
            nowWavePosition.z = vector.z;
            nowWavePosition.y = vector.y;
            this.centerPosition = nowWavePosition;
            float num = 5.5f * duration;
            if (this.model.waveCount == 1)
            {
                num = 1f;
            }
            this.view.CameraMove(nowWavePosition, num, "linear", delegate
            {
                this.workSeq = ArenaCameraController.CAMERAWORKSEQ.END;
            });
            this.waveInitTime = 0f;
            this.view.CameraRotation(new Vector2(5f, 0f), 2f, "linear", null);
        }

        public override void TouchPointerDown()
        {
            if (this.isSkip)
            {
                return;
            }
            this.isSkip = true;
        }

        public override void Run()
        {
            // base.Run is skipped while the wave is initializing in the wave phase; only the main
            // camera is refreshed.
            if (this.model.currentWavePhase == BattleConst.QuestBattleWavePhase.BATTLE_WAVE_INIT && this.model.currentPhase == BattleConst.QuestBattlePhase.BATTLE_WAVE)
            {
                this.view.MainCameraUpdate();
                return;
            }
            base.Run();
        }
        //基底のMoveCameraCenterを禁止する
        public override void MoveCameraCenter(bool _isUpdate = false)
        {
            // Passes centering to the base only outside wave init, in the wave phase, and after
            // the NotifyWaveInit move has finished.
            if (model.currentWavePhase != BattleConst.QuestBattleWavePhase.BATTLE_WAVE_INIT
                && model.currentPhase == BattleConst.QuestBattlePhase.BATTLE_WAVE
                && workSeq == CAMERAWORKSEQ.END
                )
            {
                base.MoveCameraCenter(_isUpdate);
            }
        }
    }
}
