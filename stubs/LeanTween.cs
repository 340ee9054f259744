// Small replacement for the LeanTween tween library: only the calls that the game's scripts make.
// Tweens really move their values over frames, driven by a LeanTween component that is added to
// a GameObject of its own on first use. The start value is read when a tween's delay has passed.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only three of the library's many ease types exist in this stub.
/// </summary>
public enum LeanTweenType { linear, easeInSine, easeOutSine }

public class LTDescr
{
	internal GameObject target;
	internal float time, delay, passed;
	internal System.Func<System.Action<float>> begin;
	internal System.Action<float> update;
	internal System.Action onComplete;
	internal LeanTweenType ease;
	internal bool loop;

	public LTDescr setDelay(float delay)
	{
		this.delay = delay;
		return this;
	}

	public LTDescr setEase(LeanTweenType ease)
	{
		this.ease = ease;
		return this;
	}

	public LTDescr setOnComplete(System.Action onComplete)
	{
		this.onComplete = onComplete;
		return this;
	}

	public LTDescr setLoopClamp()
	{
		loop = true;
		return this;
	}

	/// <summary>
	/// Advances the tween; false once it has ended.
	/// </summary>
	internal bool Step(float deltaTime)
	{
		passed += deltaTime;
		if (passed < delay)
			return true;
		if (update == null)
			update = begin();
		float ratio = time > 0 ? System.Math.Min((passed - delay) / time, 1) : 1;
		if (ease == LeanTweenType.easeInSine)
			update(1 - System.MathF.Cos(ratio * System.MathF.PI / 2));
		else if (ease == LeanTweenType.easeOutSine)
			update(System.MathF.Sin(ratio * System.MathF.PI / 2));
		else
			update(ratio);
		if (ratio < 1)
			return true;
		passed = delay;
		return loop;
	}
}

public class LeanTween : MonoBehaviour
{
	private static List<LTDescr> tweens = new List<LTDescr>();
	private static LeanTween driver;

	private void Update()
	{
		foreach (var tween in tweens.ToArray())
		{
			if (tweens.Contains(tween) && !tween.Step(Time.deltaTime))
			{
				tweens.Remove(tween);
				tween.onComplete?.Invoke();
			}
		}
	}

	private static LTDescr Add(GameObject target, float time, System.Func<System.Action<float>> begin)
	{
		if (!driver)
		{
			tweens.Clear();
			driver = new GameObject("LeanTween").AddComponent<LeanTween>();
		}
		var tween = new LTDescr { target = target, time = time, begin = begin };
		tweens.Add(tween);
		return tween;
	}

	private static LTDescr Move(GameObject target, float time, System.Func<Vector3> get, System.Action<Vector3> set, System.Func<Vector3, Vector3> to)
	{
		return Add(target, time, () =>
		{
			var from = get();
			var end = to(from);
			return ratio => set(Vector3.Lerp(from, end, ratio));
		});
	}

	public static LTDescr moveX(RectTransform rect, float to, float time)
	{
		return Move(rect.gameObject, time, () => rect.anchoredPosition, v => rect.anchoredPosition = v, v => new Vector3(to, v.y, v.z));
	}

	public static LTDescr moveY(RectTransform rect, float to, float time)
	{
		return Move(rect.gameObject, time, () => rect.anchoredPosition, v => rect.anchoredPosition = v, v => new Vector3(v.x, to, v.z));
	}

	public static LTDescr moveY(GameObject gameObject, float to, float time)
	{
		return Move(gameObject, time, () => gameObject.transform.position, v => gameObject.transform.position = v, v => new Vector3(v.x, to, v.z));
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		return Move(gameObject, time, () => gameObject.transform.position, v => gameObject.transform.position = v, v => to);
	}

	public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float degrees, float time)
	{
		return Add(gameObject, time, () =>
		{
			var from = gameObject.transform.localRotation;
			return ratio => gameObject.transform.localRotation = from * Quaternion.AngleAxis(degrees * ratio, axis);
		});
	}

	public static LTDescr color(GameObject gameObject, Color to, float time)
	{
		return Add(gameObject, time, () =>
		{
			var material = gameObject.renderer.material;
			var from = material.color;
			return ratio => material.color = Color.Lerp(from, to, ratio);
		});
	}

	public static LTDescr alphaText(RectTransform rect, float to, float time)
	{
		return Add(rect.gameObject, time, () =>
		{
			var text = rect.GetComponent<Text>();
			var from = text.color.a;
			return ratio => text.color = new Color(text.color.r, text.color.g, text.color.b, from + (to - from) * ratio);
		});
	}

	public static LTDescr delayedCall(float delay, System.Action callback)
	{
		return Add(null, delay, () => ratio => { }).setOnComplete(callback);
	}

	public static void cancel(GameObject gameObject)
	{
		tweens.RemoveAll(t => t.target == gameObject);
	}

	public static bool isTweening(GameObject gameObject)
	{
		return tweens.Exists(t => t.target == gameObject);
	}
}
