/*
 * Records the WorldTeleporters in the loaded world and makes them usable. FindWorldTeleporter adds
 * one WorldTeleporterInfo per teleporter and a WorldTeleport component to each teleporter object.
 * ClearWorldTeleporterInfo destroys those objects when the world changes. Start must run before
 * either method, because it creates the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorraRex
{
    public class WorldTeleportManager : SingletonMonoBehaviour<WorldTeleportManager>
    {
        // 現在のワールド内にあるワールドテレポートの情報
        private List<WorldTeleporterInfo> worldTeleportInfoList;

        void Start()
        {
            worldTeleportInfoList = new List<WorldTeleporterInfo>();
        }

        // ワールドにあるワールドテレポーターを探す
        public void FindWorldTeleporter()
        {
            // Numbering restarts at 0 on each call. Since this method only appends,
            // ClearWorldTeleporterInfo must run first, or old and new entries share numbers.
            int i = 0;

            foreach (WorldTeleporter teleporter in FindObjectsOfType<WorldTeleporter>())
            {
                WorldTeleporterInfo info = new WorldTeleporterInfo();
                // The number follows FindObjectsOfType's order, which Unity does not promise to
                // keep stable.
                info.no = i;
                info.nextWorldNo = teleporter.GetNextWorldNo();
                info.position = teleporter.GetTeleporterPosition();
                info.rotation = teleporter.GetTeleporterRotation();
                info.teleporter = teleporter;
                info.gameObject = teleporter.gameObject;

                // Each teleporter object gets another WorldTeleport every time this method runs.
                teleporter.gameObject.AddComponent<WorldTeleport>();

                worldTeleportInfoList.Add(info);

                i++;
            }
        }

        // ワールド移動時に実行して、前にいたワールドにあるテレポートの消去
        public void ClearWorldTeleporterInfo()
        {
            foreach (WorldTeleporterInfo info in worldTeleportInfoList)
            {
                // Destroys the teleporter's gameObject, then empties the list.
                Destroy(info.gameObject);
            }

            // The list is emptied only after every object is destroyed, so no entry points to a
            // destroyed object afterward.
            worldTeleportInfoList.Clear();
        }
    }
}
