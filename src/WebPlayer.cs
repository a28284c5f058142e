/*
 * Loads the parent panel's URL into a child web view on start, and draws an editor gizmo that
 * shows the panel area and which way it faces.
 */
using UnityEngine;
using Vuplex.WebView;

namespace TorraRex
{
    public class WebPlayer : MonoBehaviour
    {
        WebPanel webPanel;
        WebViewPrefab browser;

        private void Start()
        {
            webPanel = transform.parent.GetComponent<WebPanel>();
            browser = transform.Find("WebViewPrefab").GetComponent<WebViewPrefab>();
            // InitialUrl is set before Init so the first page loaded is the panel's URL.
            browser.InitialUrl = webPanel.url;
            browser.Init();
        }

        void SetWebURL(string url)
        {
            webPanel.url = url;
            browser.WebView.LoadUrl(url);
        }

        void OnDrawGizmos()
        {
            Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 0.7f);
            Vector3 pos = transform.position;
            // Raising the 1x1 cube by half its height puts its bottom edge at the object's origin;
            // the red ray, 2 units long, shows the forward direction.
            pos.y += 0.5f;
            Gizmos.DrawCube(pos, new Vector3(1f, 1f, 0.01f));
            Gizmos.color = new Color(1.0f, 0.0f, 0.0f, 0.7f);
            var renderDirection = transform.TransformDirection(Vector3.forward) * 2;
            Gizmos.DrawRay(transform.position, renderDirection);
        }

    }
}
