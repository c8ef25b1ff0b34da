// Stand-in for the MobileMovieTexture plug-in: a component a scene can reference; it plays no movie.
using UnityEngine;

public class MobileMovieTexture : MonoBehaviour
{
}
