// Stands in for Unity (UnityEngine, UnityEngine.UI): sound, animation, lines and UI, run headless.
// Not Unity itself: nothing is heard or drawn; what plays and what is shown is recorded so that the
// host can print it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object { }

	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool mute;
		public AudioRolloffMode rolloffMode;
		bool _playing;

		/// <summary>A placeholder clip lasts no time, so only a started loop counts as playing.</summary>
		public bool isPlaying { get { return _playing; } }

		string Heard { get { return mute || AudioListener.volume == 0f ? " (muted)" : ""; } }

		public void Play()
		{
			_playing = clip != null;
			if (clip != null)
				Headless.Print("music: " + clip.name + Heard);
		}

		public void Pause() { _playing = false; }
		public void Stop() { _playing = false; }

		public void PlayOneShot(AudioClip oneShot, float volumeScale)
		{
			Headless.Print("sound: " + oneShot.name + Heard);
		}
	}

	/// <summary>Records the state last played.</summary>
	public class Animator : Behaviour
	{
		public string playedState;

		public void Play(string stateName) { playedState = stateName; }
	}

	public class LineRenderer : Behaviour
	{
		public Color startColor = Color.white;
		public Color endColor = Color.white;
		readonly Vector3[] _positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position) { _positions[index] = position; }
		public Vector3 GetPosition(int index) { return _positions[index]; }
	}

	public class UnityException : System.Exception
	{
		public UnityException(string message) : base(message) { }
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in _listeners.ToArray())
				call(arg0);
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
	}

	/// <summary>onValueChanged fires whenever isOn changes.</summary>
	public class Toggle : Behaviour
	{
		public class ToggleEvent : UnityEngine.Events.UnityEvent<bool> { }

		public ToggleEvent onValueChanged = new ToggleEvent();
		bool _isOn = true;

		public bool isOn
		{
			get { return _isOn; }
			set
			{
				if (_isOn == value)
					return;
				_isOn = value;
				onValueChanged.Invoke(value);
			}
		}
	}
}
