// Stand-in for the GifImage component (animated GIF on a UI Image): it keeps the path and decodes nothing.
using UnityEngine;

public class GifImage : MonoBehaviour
{
    public string gifPath;

    public void Gif() { }
}
