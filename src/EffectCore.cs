/*
 * Drives one pooled effect instance: it counts down a lifetime each frame and hands its GameObject
 * back to EffectManager when the time runs out or the object is disabled. It also freezes and
 * unfreezes the child particle systems and animators. The pool calls init on every reuse, which
 * resets the timer and isFinish. isFinish stops a second Release within one use.
 */
using UnityEngine;

namespace Saga
{
    public class EffectCore : MonoBehaviour
    {
        // Destroy Time
        public float lifetime;
        private float releaseTime;

        /// <summary>
        /// OnDisableでRelease⇒からの破棄を行わない場合は開発時もTrueにする
        /// </summary>
        [SerializeField] public bool isLifetimeDesable = false;
        private bool isPause = false;

        [HideInInspector] public bool isFinish = false;
        private ParticleSystem[] particleSystems;
        private Animator[] animators;

        public float ReleaseTime { get { return this.releaseTime; } }

        /// <summary>
        /// プレハブのパスを設定しておくと破棄された際にGCに掛からずに再度生成される
        /// </summary>
        public string PrefabPath { get; set; }

        /// <summary>
        /// The component arrays are cached on the first init only, so children added later are not
        /// paused or resumed.
        /// </summary>
        public void init()
        {
            this.isFinish = false;
            if (particleSystems == null)
            {
                particleSystems = this.GetComponentsInChildren<ParticleSystem>();
            }

            if (animators == null)
            {
                animators = this.GetComponentsInChildren<Animator>();
            }

            // Example: two particle systems with startDelay 0.5 and duration 2, and startDelay 0
            // and duration 3, give lifetime max(2.5, 3) = 3.
            if (lifetime == 0)
            {
                // lifetimeが0の場合は格納されたパーティクルのdurationを参照し確定する
                for (int i = 0; i < particleSystems.Length; i++)
                {
                    lifetime = Mathf.Max(lifetime, particleSystems[i].startDelay + particleSystems[i].duration);
                }
            }
            releaseTime = lifetime;
        }

        public void OnDisable()
        {
            // The pool deactivates the object inside Release, which re-enters this method;
            // isFinish, set before that call, makes the second Release return at once.
            if (!isLifetimeDesable)
            {
                Release();
            }
        }

        // OnDisabled時に実行
        public void Release()
        {
            if (this.isFinish)
            {
                return;
            }
            this.isFinish = true;
            EffectManager.Instance.Release(this.gameObject);
        }

        void Update()
        {
            // While paused, the countdown stops, so pause time is not counted against the
            // lifetime.
            if (isPause || isLifetimeDesable)
            {
                return;
            }

            releaseTime -= Time.deltaTime;
            if (releaseTime < 0)
            {
                this.Release();
            }
        }
        
        /// <summary>
        /// Uses the arrays cached by init, so init must have run first. Particles already paused
        /// and animators already at speed 0 are skipped.
        /// </summary>
        public void OnPause()
        {
            // 事前に親かエフェクトに直接アタッチする
            for (int i = 0; i < particleSystems.Length; i++)
            {
                if (particleSystems[i].isPaused)
                {
                    continue;
                }
                particleSystems[i].Pause(true);
            }

            for (int i = 0; i < animators.Length; i++)
            {
                if (animators[i].speed == 0)
                {
                    continue;
                }
                animators[i].speed = 0;
            }

            isPause = true;
        }

        /// <summary>
        /// Particles not playing get Play(true), and animators are set to speed 1 whatever speed
        /// they had before the pause.
        /// </summary>
        public void OnResume()
        {
            // Particle
            for (int i = 0; i < particleSystems.Length; i++)
            {
                if (particleSystems[i].isPlaying)
                {
                    continue;
                }
                particleSystems[i].Play(true);
            }

            for (int i = 0; i < animators.Length; i++)
            {
                if (animators[i].speed == 1)
                {
                    continue;
                }
                animators[i].speed = 1;
            }
            isPause = false;
        }
    }
}
