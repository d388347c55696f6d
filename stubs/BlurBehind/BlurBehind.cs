// Stand-in for the BlurBehind camera effect (blurs what is behind UI): only switched on and off, draws nothing.
using UnityEngine;

public class BlurBehind : MonoBehaviour
{
}
