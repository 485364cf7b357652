// Stand-in for the Standard Assets blur image effect: it has nothing to render here, only `enabled`.
using UnityEngine;

public class BlurEffect : MonoBehaviour
{
}
