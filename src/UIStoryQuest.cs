/*
 * Runs one story scenario at a time on a canvas instantiated from a Resources prefab and tracked
 * through the static instance. The Start methods return early while a scenario is active.
 * Otherwise they create the canvas, set the fade and reload flags and the end callback, start the
 * scenario on StoryQuestCore and hide the chat window. OnEndScenario optionally fades out, runs
 * the callback, restores the fade and the chat window, and destroys the canvas. The canvas's
 * OnDestroy then clears instance so the next scenario can start. Two helpers build resource paths
 * from IDs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{
    public class UIStoryQuest : MonoBehaviour
    {
        private const string AdvCanvasPrefab = "UI/StoryQuest/StoryQuestCanvas";

        public static UIStoryQuest instance;
        [SerializeField]
        private StoryQuestCore storyQuestCore;

        /// <summary>
        /// Set only by StartStoryQuest. When true, the end sequence fades out before running the
        /// callback.
        /// </summary>
        public bool IsFadable = false;
        /// <summary>
        /// When true, the end sequence skips the fade in, so the screen stays faded after the
        /// callback.
        /// </summary>
        public bool IsMapReload = false;

        /// <summary>
        /// Defaults to a no-op, which is kept when the character and tutorial starts receive no
        /// callback.
        /// </summary>
        private Action endCallback = () => { };
        private bool IsChatWindowVisible = false;

        public static void StartStoryQuest(int scenarioId, Action callback, bool mapReload = false)
        {
            if (instance != null)
            {
                return;
            }
            Instansiate();
            instance.IsFadable = true;
            instance.IsMapReload = mapReload;
            instance.endCallback = callback;
            instance.storyQuestCore.StartScenario(StoryQuestCore.SCENARIO_TYPE.StoryQuest, scenarioId);
            instance.SetVisibleChatWindow();
        }

        public static void StartCharacterGetStory(int scenarioId, Action callback = null)
        {
            if (instance != null)
            {
                return;
            }
            Instansiate();
            instance.IsFadable = false;
            instance.IsMapReload = false;
            if (callback != null)
            {
                instance.endCallback = callback;
            }
            instance.storyQuestCore.StartScenario(StoryQuestCore.SCENARIO_TYPE.CharacterGet, scenarioId);
            instance.SetVisibleChatWindow();
        }

        public static void StartTutorialStory(int scenarioId, Action callback = null)
        {
            if (instance != null)
            {
                return;
            }
            Instansiate();
            instance.IsFadable = false;
            instance.IsMapReload = false;
            if (callback != null)
            {
                instance.endCallback = callback;
            }
            instance.storyQuestCore.StartScenario(StoryQuestCore.SCENARIO_TYPE.TutorialStory, scenarioId);
            instance.SetVisibleChatWindow();
        }

        private void SetVisibleChatWindow()
        {
            // Remembers whether chat was shown, so the end sequence restores it only in that case.
            IsChatWindowVisible = ChatRoot.Instance.ChatWindow.GetVisible();
            ChatRoot.Instance.ChatWindow.SetVisible(false);
        }

        private static void Instansiate()
        {
            if (instance != null)
            {
                return;
            }

            GameObject overrideCanvasObject = Instantiate(Resources.Load<GameObject>(AdvCanvasPrefab));
            // The prefab's root must carry UIStoryQuest for instance to be set.
            instance = overrideCanvasObject.GetComponent<UIStoryQuest>();
        }

        void OnDestroy()
        {
            // Only the current instance clears the static field.
            if (instance == this)
            {
                instance = null;
            }
        }

        public void OnEndScenario(int scenarioId)
        {
            StartCoroutine(_OnEndScenario(scenarioId));
        }

        private IEnumerator _OnEndScenario(int scenarioId)
        {
            if (IsFadable)
            {
                LoadingManager.Instance.FadeOut(0.1f, true);
                // Waits for the fade out to finish before running the callback.
                while (LoadingManager.Instance.isFadeing)
                {
                    yield return null;
                }
            }

            endCallback();

            if (IsFadable && !IsMapReload)
            {
                LoadingManager.Instance.FadeIn(0f);
            }

            if (IsChatWindowVisible)
            {
                ChatRoot.Instance.ChatWindow.SetVisible(true);
            }

            // Destroying the canvas triggers OnDestroy, which frees instance for the next start.
            Destroy(gameObject);
        }

        public static string GetBackgroundImagePath(int backgroundId)
        {
            // For example, backgroundId 12 gives Additional/Images/Backgrounds/bg_12.
            string resourceName = "bg_" + backgroundId;
            string path = "Additional/Images/Backgrounds/" + resourceName;
            return path;
        }

        public static string GetVoiceSoundPath(int voiceId)
        {
            // For example, voiceId 5 gives Additional/Voices/voice_5.
            string resourceName = "voice_" + voiceId;
            string path = "Additional/Voices/" + resourceName;
            return path;
        }
    }
}
