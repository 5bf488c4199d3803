/*
 * Tracks which of four game features, guild, arena, event and shop, the server reports as
 * unlocked, and which of them became unlocked since the last check. Construction registers the
 * packet handler once. Initialize sends request 207, whose reply fills the unlock table without
 * reporting anything as new and marks the object initialized. CheckUnlockFeature later sends
 * request 206, and any feature in that reply missing from the table is listed as new. waitinig
 * stays true from each send until its reply is handled, and Kill releases the handler.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace Saga
{
    public class Feature : GameManager.IStateChange
    {
        public Feature()
        {
            if (packetDispatchHandler == null)
            {
                packetDispatchHandler = Network.Instance.GetPacketHandler(this);
                Network.Instance.RegisterPacketHandler(packetDispatchHandler);
            }
        }

        private SessionBase.EventHandler packetDispatchHandler;

        public bool waitinig;

        /// <summary>
        /// Set by whichever request was sent last and read by SetUnlockFeatureData; while it is
        /// true, replies only fill the table.
        /// </summary>
        private bool allCheck;

        private List<string> newFeatures = new List<string>();

        private Dictionary<string, bool> features = new Dictionary<string, bool>();

        private bool isInitialized;

        public bool IsInitialized()
        {
            return isInitialized;
        }

        public void Initialize()
        {
            CheckUnlockFeatureAll();
        }

        public List<string> GetNewFeatures()
        {
            return newFeatures;
        }

        public bool IsNewFeatures()
        {
            return newFeatures.Count > 0;
        }

        public string GetUnlockFeaturesString()
        {
            var unlockString = string.Empty;
            foreach(var str in newFeatures)
            {
                unlockString += I18n.Instance.t(str) + "\n";
            }
            // Each new feature name is translated and followed by a newline, and the combined
            // block is inserted into the new_feature_released template.
            return string.Format(I18n.Instance.t("new_feature_released"), unlockString);
        }

        public void CheckUnlockFeature()
        {
            waitinig = true;
            allCheck = false;
            // A new list is created for each check, so only features first seen in this reply are
            // reported.
            newFeatures = new List<string>();
            Network.Instance.GameServer.Send2(PacketMessage.Create(206, null, 30));
        }

        [PacketDispatch(206)]
        public PacketResult ReceivedUnlockFeature(IMessage _msg)
        {
            SetUnlockFeatureData(_msg);

            waitinig = false;

            return PacketResult.SUCCESS;
        }

        private void CheckUnlockFeatureAll()
        {
            waitinig = true;
            allCheck = true;
            Network.Instance.GameServer.Send2(PacketMessage.Create(207, null, 30));
        }

        [PacketDispatch(207)]
        public PacketResult ReceivedUnlockFeatureAll(IMessage _msg)
        {
            SetUnlockFeatureData(_msg);

            waitinig = false;
            isInitialized = true;
            return PacketResult.SUCCESS;
        }

        private void SetUnlockFeatureData(IMessage _msg)
        {
            if (_msg.MessageData.ContainsKey("features"))
            {
                JSONNode node = JSONNode.Parse(_msg.MessageData["features"].ToString());
                for (int i = 0; i < node.Count; i++)
                {
                    switch ((string)node[i])
                    {
                        case "guild":
                        case "arena":
                        case "event":
                        case "shop":
                            // Names other than the four listed are ignored. Entries are only ever
                            // set to true, so an unlocked feature stays unlocked for the life of
                            // this object, and a name already in the table is never reported as
                            // new again.
                            if (!allCheck && !features.ContainsKey((string)node[i]))
                            {
                                newFeatures.Add((string)node[i]);
                            }
                            features[(string)node[i]] = true;
                            break;
                        default: break;
                    }
                }
            }
        }

        /// <summary>
        /// 機能がアンロックされているかどうか
        /// </summary>
        /// <param name="_type">機能名</param>
        /// <returns>true:アンロック済み</returns>
        public bool IsUnlock(string _type)
        {
            return features.ContainsKey(_type) ? features[_type] : false;
        }

        public void Kill()
        {
            Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
            packetDispatchHandler = null;
        }
    }
}
