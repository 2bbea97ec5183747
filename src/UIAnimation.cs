using UnityEngine;

/// <summary>
/// Flip-book animation of a sprite's frames at a fixed rate. It starts over from the first
/// frame each time it is enabled; without loop it holds the last frame.
/// </summary>
public class UIAnimation : MonoBehaviour
{
	public string[] frames;
	public float framesPerSecond = 12f;
	public bool loop = true;

	private UISprite _sprite;
	private float _time;

	void OnEnable()
	{
		_time = 0f;
		ShowFrame(0);
	}

	void Update()
	{
		if (frames == null || frames.Length == 0 || framesPerSecond <= 0f)
		{
			return;
		}
		_time += Time.unscaledDeltaTime;
		int frame = Mathf.FloorToInt(_time * framesPerSecond);
		ShowFrame(loop ? frame % frames.Length : Mathf.Min(frame, frames.Length - 1));
	}

	void ShowFrame(int index)
	{
		if (frames == null || frames.Length == 0)
		{
			return;
		}
		if (_sprite == null)
		{
			_sprite = GetComponent<UISprite>();
		}
		if (_sprite != null)
		{
			_sprite.spriteName = frames[index];
		}
	}
}
