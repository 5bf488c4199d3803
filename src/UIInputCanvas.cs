/*
 * Creates, once, a persistent overlay canvas that shows a tap effect wherever the screen is
 * touched or clicked and runs a single registered static tap action. Initialize builds the canvas
 * object. Its own UIInputCanvas component then polls input every frame, while SetTapAction and
 * RemoveTapAction replace or clear the action.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    public class UIInputCanvas : MonoBehaviour
    {
        private static GameObject instance;
        private static GameObject tapEffectPrefab;
        private static Canvas tapCanvas;
        private static TapAction tapAction = null;
        public delegate void TapAction();

        public static void Initialize(GameObject _sceneMain)
        {
            // Calls after the first do nothing. DontDestroyOnLoad keeps the canvas alive across
            // scene loads.
            if (instance == null)
            {
                instance = CreateTapCanvas();
                GameObject.DontDestroyOnLoad(instance);
            }
        }

        private static GameObject CreateTapCanvas()
        {
            GameObject obj = new GameObject();
            obj.name = "UIInputCanvas";
            obj.AddComponent<UIInputCanvas>();

            obj.AddComponent<Canvas>();
            obj.AddComponent<CanvasScaler>();

            tapCanvas = obj.GetComponent<Canvas>();
            if (tapCanvas != null)
            {
                tapCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
                // A sorting order of 1000 draws the effects above overlay canvases with a lower
                // order.
                tapCanvas.sortingOrder = 1000;
            }

            CanvasScaler scaler = obj.GetComponent<CanvasScaler>();
            if (scaler != null)
            {
                scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                // UI on this canvas scales relative to a 1280x720 reference resolution.
                scaler.referenceResolution = new Vector2(1280, 720);
            }

            tapEffectPrefab = Resources.Load("UI/tapEffect") as GameObject;

            return obj;
        }

        private void Update()
        {
            /* タップ処理 */
            if (0 < Input.touchCount)
            {
                // Only the first touch is read. Whenever any touch exists, the mouse branch is
                // skipped.
                Touch touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Began)
                {
                    ShowTapEffect(touch.position);

                    if (tapAction != null)
                    {
                        tapAction();
                    }
                }
            }
            /* クリック処理 */
            else if (Input.GetMouseButtonDown(0))
            {
                ShowTapEffect(Input.mousePosition);

                if (tapAction != null)
                {
                    tapAction();
                }
            }

        }

        private void ShowTapEffect(Vector2 _position)
        {
            if (tapCanvas != null)
            {
                GameObject effect = Instantiate(tapEffectPrefab);
                effect.transform.SetParent(tapCanvas.transform, false);
                // On a screen space overlay canvas, world position equals screen pixels, so the
                // input position is used directly.
                effect.transform.position = new Vector3(_position.x, _position.y, 0);

                // Each effect destroys itself after one second.
                Destroy(effect, 1f);
            }
        }

        public static void SetTapAction(TapAction _action)
        {
            // Replaces any previous action, since only one is held at a time.
            tapAction = new TapAction(_action);
        }

        public static void RemoveTapAction()
        {
            tapAction = null;
        }

    }
}
