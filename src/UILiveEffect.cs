using UnityEngine;

/// <summary>
/// Keeps a widget alive on screen: it bobs around its home position, turns and pulses in scale
/// while enabled, and goes back home when disabled. The home is taken when first enabled or
/// by CacheNewHome after a layout has moved the widget.
/// </summary>
public class UILiveEffect : MonoBehaviour
{
	public Vector3 moveOffset = new Vector3(0f, 6f, 0f);
	public float moveSpeed = 4f;
	/// <summary>
	/// Degrees per second about z.
	/// </summary>
	public float rotationSpeed;
	/// <summary>
	/// Fraction of the home scale the pulse adds and takes away.
	/// </summary>
	public float scaleAmount;
	public float scaleSpeed = 4f;

	private bool _homeCached;
	private Vector3 _homePosition;
	private Vector3 _homeScale;
	private Quaternion _homeRotation;
	private float _time;

	public void CacheNewHome()
	{
		_homeCached = true;
		_homePosition = transform.localPosition;
		_homeScale = transform.localScale;
		_homeRotation = transform.localRotation;
	}

	void OnEnable()
	{
		if (!_homeCached)
		{
			CacheNewHome();
		}
		_time = 0f;
	}

	void OnDisable()
	{
		if (_homeCached)
		{
			transform.localPosition = _homePosition;
			transform.localScale = _homeScale;
			transform.localRotation = _homeRotation;
		}
	}

	void Update()
	{
		// Unscaled, so the effect keeps moving while the game is slowed or paused.
		_time += Time.unscaledDeltaTime;
		transform.localPosition = _homePosition + moveOffset * Mathf.Sin(_time * moveSpeed);
		transform.localScale = _homeScale * (1f + scaleAmount * Mathf.Sin(_time * scaleSpeed));
		transform.localRotation = _homeRotation * Quaternion.Euler(0f, 0f, _time * rotationSpeed);
	}
}
