/*
 * On trigger entry, records the teleporter's next world number for the user, logs out of the
 * world, then deactivates this object.
 */
using UniRx;
using UnityEngine;

namespace TorraRex
{
    public class WorldTeleport : MonoBehaviour
    {
        void OnTriggerEnter(Collider other)
        {
            Debug.Log("OnTriggerEnter");
            UserManager.SetMyNextWorldNo(this.GetComponent<WorldTeleporter>().GetNextWorldNo());
            WorldController.Instance.LogoutWorld();
            gameObject.SetActive(false);
        }
    }
}
