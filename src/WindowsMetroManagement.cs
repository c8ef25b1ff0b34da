using UnityEngine;
using System.Collections.Generic;
using Valbezo;


/// <summary>
/// Holds the pause-screen camera, the list of cameras to restore after unpausing, and the logo and
/// text style for the pause display.
/// </summary>
public class WindowsMetroManagement : MonoBehaviour
{
    // Camera used in pause
    private Camera _PauseCamera = null;
	
    private static Camera _cam;
    
    // Display the pause menu or not
    bool _bDisplayPauseMenu;
    
    // Cameras manager to restore camera after unpausing
    List <Camera> _CamList;
	
	// Logo texture
    [SerializeField] Texture2D _LogoText;
	
    // Pause text
    [SerializeField] GUIStyle _PauseTextStyle;
}
