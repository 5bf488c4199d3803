/*
 * Sends one administrator packet built from on-screen input fields to the SuperUser scene object
 * when the child button is clicked. Awake looks up a child named Button and a scene object named
 * SuperUserMain and wires the click to onClick, so both must exist when the component wakes.
 * onClick converts each listed field to an integer keyed by that field's GameObject name, then
 * passes the packet number and the parameters to OnSendPacket.
 */
using UnityEngine;

using System.Collections.Generic;
using UnityEngine.UI;

namespace Saga
{
    public class AdminSocketButton : MonoBehaviour
    {
        [SerializeField]
        public List<InputField> param = new List<InputField>();
        [SerializeField]
        public int packet;

        private SuperUser superUser;

        private void Awake()
        {
            Button button = transform.Find("Button").GetComponent<Button>();
            superUser = GameObject.Find("SuperUserMain").GetComponent<SuperUser>();
            button.onClick.AddListener(() => { onClick(); });
        }
        
        public void onClick()
        {
            // A packet number of 0 counts as unset, so clicking does nothing.
            if (packet != 0)
            {
                // dic stays null when no fields are listed, so OnSendPacket receives null rather
                // than an empty dictionary.
                Dictionary<string, object> dic = null;
                if (param.Count > 0)
                {
                    dic = new Dictionary<string, object>();
                    foreach (InputField val in param)
                    {
                        // Any empty field stops the whole send after an error dialog, and the
                        // values already read are dropped.
                        if (string.IsNullOrEmpty(val.text))
                        {
                            MessageBox.Show("数字を入力してください", "エラー", (object sender, MessageBoxConst.MsgBoxResult resultOK) =>
                            {
                                /* 後処理*/
                            });
                            return;
                        }
                        // A field named id must also convert to a non-zero integer, so "0" is
                        // rejected with its own error.
                        if (val.name == "id")
                        {
                            if (val.text.ToInt() == 0)
                            {
                                MessageBox.Show("IDを入力してください", "エラー", (object sender, MessageBoxConst.MsgBoxResult resultOK) =>
                                {
                                    /* 後処理*/
                                });
                                return;
                            }
                        }
                        // Dictionary.Add throws if two listed fields share a GameObject name.
                        dic.Add(val.name, val.text.ToInt());
                    }
                }
                superUser.OnSendPacket(packet, dic);
            }
        }
    }
}
