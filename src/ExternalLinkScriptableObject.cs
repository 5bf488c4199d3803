/*
 * Unity asset, created from the editor's asset menu, that stores a serializable list pairing
 * integer resource ids with URL strings.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Saga
{
    [CreateAssetMenu(fileName = "ExternalLinkScriptableObject")]
    public class ExternalLinkScriptableObject : ScriptableObject
    {
        public List<ExternalLink> links = new List<ExternalLink>();
    }

    [System.Serializable]
    public class ExternalLink
    {
        public int resourceId;
        public string url;
    }
}
