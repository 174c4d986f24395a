using UnityEngine;

/// <summary>
/// Small helpers that the scripts share.
/// </summary>
public static class BasicFunctions {

	/// <summary>
	/// Local position zero, rotation identity, scale one. Called as BasicFunctions.ResetTransform(t)
	/// and as t.ResetTransform().
	/// </summary>
	public static void ResetTransform (this Transform _t) {
		_t.localPosition = Vector3.zero;
		_t.localRotation = Quaternion.identity;
		_t.localScale = Vector3.one;
	}

	public static AudioClip PickRandomAudioClipFromArray (AudioClip[] _clips) {
		return _clips [Random.Range (0, _clips.Length)];
	}

	/// <summary>
	/// One step of a damped spring that pulls cur toward target: the pull grows with the distance
	/// past _restLength times _stiffness over _mass, and _damping is what is left of the speed
	/// each step. Returns the new add, which the caller adds to cur.
	/// </summary>
	public static Vector3 SpringVector (Vector3 _add, Vector3 _cur, Vector3 _target, float _restLength, float _stiffness, float _mass, float _damping) {
		Vector3 _dir = _target - _cur;
		float _dist = _dir.magnitude;
		if (_dist > 0) {
			_add += _dir.normalized * ((_dist - _restLength) * (_stiffness / _mass));
		}
		return _add * _damping;
	}

	/// <summary>
	/// Maps value from one range onto another, held within the target range.
	/// </summary>
	public static float ConvertRange (float _value, float _fromMin, float _fromMax, float _toMin, float _toMax) {
		return Mathf.Lerp (_toMin, _toMax, (_value - _fromMin) / (_fromMax - _fromMin));
	}

	/// <summary>
	/// The point _distance away from _a toward _b.
	/// </summary>
	public static Vector3 LerpByDistance (Vector3 _a, Vector3 _b, float _distance) {
		return _a + (_b - _a).normalized * _distance;
	}

	public static bool IsApproximately (float _a, float _b, float _tolerance) {
		return Mathf.Abs (_a - _b) <= _tolerance;
	}

	/// <summary>
	/// One pass of Chaikin's corner cutting: each segment gives its points at a quarter and three
	/// quarters, and both ends stay.
	/// </summary>
	public static Vector3[] Chaikin (Vector3[] _points) {
		Vector3[] _newPoints = new Vector3[_points.Length * 2];
		_newPoints [0] = _points [0];
		for (int i = 0; i < _points.Length - 1; i++) {
			_newPoints [i * 2 + 1] = Vector3.Lerp (_points [i], _points [i + 1], 0.25f);
			_newPoints [i * 2 + 2] = Vector3.Lerp (_points [i], _points [i + 1], 0.75f);
		}
		_newPoints [_newPoints.Length - 1] = _points [_points.Length - 1];
		return _newPoints;
	}
}
