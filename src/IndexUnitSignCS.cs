using UnityEngine;

/// <summary>
/// The sign at the footballer that the touch controls, and the trail of the kick being aimed (the
/// LineRenderer beside it).
/// </summary>
public class IndexUnitSignCS : MonoBehaviour
{
	public enum SignType { Green, Yellow }

	public GameObject greenSign;
	public GameObject yellowSign;

	private LineRenderer _trail;

	private void Awake()
	{
		_trail = GetComponent<LineRenderer>();
	}

	public void DrawIndexSign(SignType signType, Vector3 pos)
	{
		GameObject shownSign = (signType == SignType.Green) ? greenSign : yellowSign;
		GameObject hiddenSign = (signType == SignType.Green) ? yellowSign : greenSign;

		pos.y = LvFlowCS.SHADOW_POS_Y;
		shownSign.transform.position = pos;
		shownSign.SetActive(true);
		hiddenSign.SetActive(false);
	}

	public void DrawTrail(Vector3 fromPos, Vector3 toPos, Color color, bool isShow)
	{
		_trail.SetPosition(0, fromPos);
		_trail.SetPosition(1, toPos);
		_trail.startColor = color;
		_trail.endColor = color;
		_trail.enabled = isShow;
	}

	public void HideT()
	{
		greenSign.SetActive(false);
		yellowSign.SetActive(false);
		_trail.enabled = false;
	}
}
