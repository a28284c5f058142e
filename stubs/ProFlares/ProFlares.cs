// Stand-in for the ProFlares asset: flares and their batch keep their atlas (the batch logs a refresh); nothing is drawn.
using UnityEngine;

public class ProFlareAtlas : MonoBehaviour
{
}

public class ProFlare : MonoBehaviour
{
    public ProFlareAtlas _Atlas;
}

public class ProFlareBatch : MonoBehaviour
{
    public ProFlareAtlas _atlas;

    public void ForceRefresh()
    {
        Debug.Log("ProFlareBatch atlas " + (_atlas ? _atlas.name : "none"));
    }
}
