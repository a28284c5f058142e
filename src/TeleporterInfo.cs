/*
 * Plain data for a numbered, named teleporter: position, rotation, component, object, and two UI
 * buttons that stay null until assigned.
 */
using UnityEngine;
using UnityEngine.UI;


namespace TorraRex
{
    public class TeleporterInfo
    {
        public int no;
        public string name;
        public Vector3 position;
        public Quaternion rotation;
        public Teleporter teleporter;
        public GameObject gameObject;

        public Button instantlyButton = null;
        public Button naviMeshButton = null;
    }

}
