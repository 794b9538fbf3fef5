// Stand-in for AmplifyColorEffect (Amplify Color camera effect, not available here): nothing is drawn, it keeps the colour grading LUT set on it.
using UnityEngine;

public class AmplifyColorEffect : MonoBehaviour
{
    public Texture LutTexture;
}
