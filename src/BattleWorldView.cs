/*
 * Builds and tears down the battle stage scenery under this object's transform from a
 * StageScriptableObject: skybox, field models, background, fog, main light and effect objects.
 * CreateField first destroys what the previous stage created, then instantiates each resource path
 * and parents it here; Dispose and the Remove methods destroy those objects again. The wave
 * notifications are empty, so wave changes leave the scenery as it is.
 */
using UnityEngine;
using System;

namespace Saga
{
    public class BattleWorldView : MonoBehaviour, System.IDisposable, NotifyHandler.INotifyListener, BattleModel.IBattleStateListener
    {
        private const int MID_FIELD_WIDTH = 15;

        /// <summary>
        /// Slot 0 holds the background; slots 1 to 3 hold field models in stage order.
        /// </summary>
        GameObject[] fields = new GameObject[4];

        private GameObject[] effects;

        public BattleModel model;

        public Transform field
        {
            get
            {
                return this.transform;
            }
        }

        public void Dispose()
        {
            this.RemoveField();
            this.RemoveEffect();
        }

        public void CreateField(StageScriptableObject _stage)
        {
            RemoveField();
            RemoveEffect();

            // スカイボックスの生成
            string _path = _stage.skyBoxPath;
            if (!string.IsNullOrEmpty(_path))
            {
                // The skybox is an instantiated copy, so changes to it leave the fetched material
                // as it is.
                Material _tmp = Instantiate(Singleton<ResourceManager>.Instance.Fetch<Material>(_path));
                if (_tmp != null)
                {
                    RenderSettings.skybox = _tmp;
                }
            }

            // フィールドの生成
            int i = 1;	// 0番目はインデックス固定で背景らしい・・・？
            // Empty paths take no slot. Offsets: the first two fields sit at x 0, the third at (3
            // - 2) * 15 = 15.
            foreach (string path in _stage.fieldPath)
            {
                if (string.IsNullOrEmpty(path))
                {
                    continue;
                }
                float offsetX = 0;
                if (i > 2)
                {
                    offsetX = (i - 2) * MID_FIELD_WIDTH;
                }
                fields[i] = CreateFieldObject(path, offsetX);
                i++;
            }

            // 背景生成
            _path = _stage.backGround;
            if (!string.IsNullOrEmpty(_path))
            {
                this.fields[0] = this.CreateFieldObject(_path, 0f);
            }

            Color fogColor = _stage.fogColor;
            float fogStart = _stage.fogStart;
            float fogEnd = _stage.fogEnd;
            float fogWeight = _stage.fogWeight;
            ShaderSetting.SetBackGroundFog(fogColor, fogStart, fogEnd, fogWeight);
            GameObject go = GameObject.Find("MainLight");
            if (go != null)
            {
                if (_stage.charAmbient != null)
                {
                    ShaderSetting.SetAmbient(_stage.charAmbient);
                }
                go.transform.position = _stage.lightPosition;
            }
            if (_stage.effects != null && 0 < _stage.effects.Length)
            {
                i = 0;
                // Sized to every listed path but filled in order with non-empty ones only, so when
                // some paths are empty the trailing entries stay null.
                this.effects = new GameObject[_stage.effects.Length];
                string[] list = _stage.effects;
                for (int j = 0; j < list.Length; j++)
                {
                    string path = list[j];
                    if (!string.IsNullOrEmpty(path))
                    {
                        this.effects[i] = CreateFieldEffect(path);
                        i++;
                    }
                }
            }
        }

        public void NotifyWaveInit()
        {
        }

        public void NotifyWaveStart()
        {
        }

        public void NotifyWaveEnd()
        {
        }

        public void RemoveField()
        {
            for (int i = 0; i < this.fields.Length; i++)
            {
                this.RemoveObject(this.fields[i]);
                this.fields[i] = null;
            }
        }

        public void RemoveEffect()
        {
            //エフェクト
            if (effects == null)
            {
                return;
            }
            for (int i = 0; i < effects.Length; i++)
            {
                RemoveObject(effects[i]);
                effects[i] = null;
            }
        }

        private GameObject CreateFieldObject(string _path, float _offset=0f)
        {
            GameObject obj = Instantiate(Singleton<ResourceManager>.Instance.Fetch<GameObject>(_path));
            
            // Setting parent keeps the world position; the offset then shifts along local x and
            // lowers the object by 0.05.
            obj.transform.parent = this.transform;
            obj.transform.localPosition += new Vector3(_offset, -0.05f, 0f);
            return obj;
        }

        private GameObject CreateFieldEffect(string _path)
        {
            GameObject obj = Instantiate(Singleton<ResourceManager>.Instance.Fetch<GameObject>(_path));

            obj.transform.parent = this.transform;
            return obj;
        }

        private void RemoveObject(GameObject obj)
        {
            // Unity's bool conversion is false for null and for destroyed objects, so empty slots
            // are skipped.
            if ((bool)obj)
            {
                UnityEngine.MonoBehaviour.Destroy(obj);
                obj = null;
            }
        }
    }
}
