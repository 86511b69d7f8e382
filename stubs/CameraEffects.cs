// Stand-in for the Colorful camera image effects (CC_*): no pixels here, only the state the scripts set.
using UnityEngine;

public class CC_Grayscale : MonoBehaviour
{
	public float amount = 1f;
}

public class CC_RGBSplit : MonoBehaviour { }

public class CC_Wiggle : MonoBehaviour { }

public class CC_FastVignette : MonoBehaviour
{
	public Vector2 center = new Vector2(0.5f, 0.5f);
}

public class CC_RadialBlur : MonoBehaviour
{
	public float amount = 0.1f;
}
