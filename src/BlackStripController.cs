/*
 * Each frame, shows two side strips when the first camera is wider than 16:9 and sizes them to
 * cover the extra width of a 1920 by 1080 layout.
 */
using UnityEngine;

public class BlackStripController : MonoBehaviour {

    [SerializeField]
    private UISprite _stripLeft;
    [SerializeField]
    private UISprite _stripRight;
	
    private void LateUpdate () 
    {
        float aspect = Camera.allCameras[0].aspect;
        bool activeStrip = (aspect > (16.0f / 9.0f) );

        NGUITools.SetActive(_stripLeft.gameObject, activeStrip);
        NGUITools.SetActive(_stripRight.gameObject, activeStrip);

        float borderSize = 20.0f;

        if( activeStrip )
        {
            // Example: at an aspect of 2.0, 1080 × 2 = 2160, and 2160 − 1920 = 240, which gives
            // 120 per side; adding the 20 border makes each strip 140 wide and 1120 tall.
            _stripLeft.transform.localScale = new Vector3((1080 * aspect - 1920) * 0.5f + borderSize, 1080 + 2.0f * borderSize, 1.0f);
            _stripLeft.transform.localPosition = Vector3.left * borderSize;

            _stripRight.transform.localScale = new Vector3((1080 * aspect - 1920) * 0.5f + borderSize, 1080 + 2.0f * borderSize, 1.0f);
            _stripRight.transform.localPosition = Vector3.right * borderSize;
        }
    }
}
