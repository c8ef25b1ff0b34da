// Marks the centre anchor under the UI camera, where popups and floating texts are opened.
using UnityEngine;

public class AnchorCenter : MonoBehaviour
{
}
