/*
 * Entry point of a test scene: after the base Awake it starts a coroutine that waits, one frame at
 * a time, until the inherited readyForStart flag is set, and it reports no tutorial.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{
    public class _TestLuaMain : SceneMainBase
    {
        protected override void Awake()
        {
            base.Awake();

            StartCoroutine(Initialize());
        }

        private IEnumerator Initialize()
        {
            while (!readyForStart)
            {
                yield return null;
            }
        }

        public override string GetTutorialName()
        {
            return "none";
        }
    }
}
