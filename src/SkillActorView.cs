/*
 * Hosts a skill actor's effect objects on an empty GameObject and moves that object with iTween.
 * ShowEffect takes effects from EffectManager, parents them under this transform, and tracks them
 * by path. The path-keyed helpers reposition, rotate or hide tracked effects, and Dispose detaches
 * them before the object is destroyed. MoveStart tweens the object and calls OnMoveEndDelegate
 * when the tween completes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Saga
{
    /// <summary>
    /// エフェクトを管理するクラス
    /// </summary>
    public class SkillActorView : ActorView
    {
        public delegate void EffectEventDelegate();

        public static SkillActorView Create(string _path = null)
        {
            // The _path argument plays no part in what is created; each call builds a fresh object
            // carrying only this component.
            GameObject go = new GameObject() { name = "SkillActorView" };
            SkillActorView actor = go.AddComponent<SkillActorView>();
            return actor;
        }
        
        /// <summary>
        /// Starts as an empty lambda, so OnMoveEnd has something to call before any callback is
        /// given.
        /// </summary>
        public EffectEventDelegate OnMoveEndDelegate = () => { };
        public Dictionary<string, GameObject> effects = new Dictionary<string, GameObject>();

        public override void Dispose(bool _isSpawn)
        {
            base.Dispose(_isSpawn);

            iTween.Stop(this.gameObject);

            // Effects are deactivated and unparented first, because in Unity destroying this
            // GameObject would also destroy its children.
            foreach (KeyValuePair<string, GameObject> kvp in this.effects)
            {
                if (kvp.Value != null)
                {
                    kvp.Value.SetActive(false);
                    kvp.Value.transform.SetParent(null);
                }
            }
            UnityEngine.Object.Destroy(this.gameObject);
        }

        /// <summary>
        /// エフェクトの表示
        /// </summary>
        public void ShowEffect(string _path, Vector3 _localPosition)
        {
            GameObject effect = Singleton<EffectManager>.Instance.Get(_path);
            if (effect == null)
            {
                return;
            }

            // The effect is parented even when its path is already tracked.
            effect.transform.SetParent(this.transform);
            effect.transform.localPosition = _localPosition;


            // Only the first effect for a path is kept, so after a repeated ShowEffect,
            // RemoveEffect and the setters affect only that first object.
            if (!this.effects.ContainsKey(_path))
            {
                this.effects.Add(_path, effect);
            }
        }

        public void RemoveEffect(string _path)
        {
            if (this.effects.ContainsKey(_path))
            {
                if (this.effects[_path] != null)
                {
                    this.effects[_path].SetActive(false);
                }
                this.effects.Remove(_path);
            }
        }
        
        public void SetEffectPosition(string _path, Vector3 _pos)
        {
            if ((this.effects.ContainsKey(_path)) && (this.effects[_path] != null))
            {
                this.effects[_path].transform.localPosition = _pos;
            }
        }
        
        public void SetEffectLookAt(string _path, Vector3 _lookAt, SkillSeqObject.AxisRotaion _axis)
        {
            // The direction runs from this object's position, not the effect's, and the result is
            // applied as a world rotation.
            Vector3 euler = Quaternion.LookRotation(_lookAt - this.transform.position).eulerAngles;

            // Each axis not set in _axis has its angle zeroed; with only Y set, the effect turns
            // only horizontally.
            if ((_axis & SkillSeqObject.AxisRotaion.X) == 0)
            {
                euler.x = 0;
            }

            if ((_axis & SkillSeqObject.AxisRotaion.Y) == 0)
            {
                euler.y = 0;
            }

            if ((_axis & SkillSeqObject.AxisRotaion.Z) == 0)
            {
                euler.z = 0;
            }

            if ((this.effects.ContainsKey(_path)) && (this.effects[_path] != null))
            {
                this.effects[_path].transform.rotation = Quaternion.Euler(euler);
            }
        }

        public void MoveStart(Vector3 _pos, float _speed, string _easeType = "linear", EffectEventDelegate _onMoveEndDelegate = null)
        {
            if (_onMoveEndDelegate != null)
            {
                // A given delegate replaces the previous callback, so each move end runs only the
                // latest one.
                this.OnMoveEndDelegate = _onMoveEndDelegate;
            }

            // _speed is seconds per unit of distance: a 4-unit move at speed 0.5 takes 2 s, and a
            // zero distance gives a zero-length tween.
            var time = Vector3.Distance(this.transform.position, _pos) * _speed;

            iTween.MoveTo(this.gameObject, iTween.Hash("x", _pos.x, "y", _pos.y, "z",  _pos.z, "time", time, "oncomplete", "OnMoveEnd", "easeType", _easeType, "oncompletetarget", this.gameObject));
        }

        public void MoveStart(Vector3 _pos, float _speed, iTween.EaseType _easeType = iTween.EaseType.linear, EffectEventDelegate _onMoveEndDelegate = null)
        {
            if (_onMoveEndDelegate != null)
            {
                this.OnMoveEndDelegate = _onMoveEndDelegate;
            }

            var time = Vector3.Distance(this.transform.position, _pos) * _speed;

            // iTween calls OnMoveEnd by name on this GameObject when the tween completes.
            iTween.MoveTo(this.gameObject, iTween.Hash("x", _pos.x, "y", _pos.y, "z",  _pos.z, "time", time, "oncomplete", "OnMoveEnd", "easeType", _easeType, "oncompletetarget", this.gameObject));
        }

        private void OnMoveEnd()
        {
            this.OnMoveEndDelegate();
        }
    }
}
