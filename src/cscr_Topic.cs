/*
 * Help-topic data: a title, an image, and previous/next topic indices that default to -1.
 */
using UnityEngine;

public sealed class cscr_Topic : MonoBehaviour
{
		                      public string title;
		                      public Texture2D image;
		                      public int prevIndex = -1;
		                      public int nextIndex = -1;
    }
