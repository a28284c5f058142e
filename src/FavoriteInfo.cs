/*
 * Links one saved favorite location to its UI object and its select and delete buttons.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TorraRex
{
    public class FavoriteInfo
    {
        public SWFavorite favorite;
        public GameObject gameObject;
        public Button selectButton;
        public Button deleteButton;
    }
}
