/*
 * Sets the CanvasScaler match on Awake: height when the screen is relatively wider than the
 * reference resolution, otherwise width.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasAutoMatch : MonoBehaviour {

	// Use this for initialization
	void Awake () {
	    var scaler = GetComponent<CanvasScaler>();
        float widthRatio = (float)Screen.width / scaler.referenceResolution.x;
        float heightRatio = (float)Screen.height / scaler.referenceResolution.y;
        scaler.matchWidthOrHeight = widthRatio > heightRatio ? 1 : 0;//使屏幕的宽按比例适配比例最大的，如果还是以宽度做为主要的适配，参考分辨率以外的地方则出不来
    }

}
