/*
 * Plays sound effects and looping music through one persistent object, reached through a static
 * instance that is found in the scene or created on first access. Init must run before anything is
 * heard: it adds a looping AudioSource and a pool of five one-shot sources, then loads the effect
 * clips from Resources. Until then the Sound methods return because the pool is null, and the
 * music methods return while the loop source is missing. Each Sound method plays its clip on the
 * first idle pool source. _currentPlaying stops a repeated music request from restarting the
 * track.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	//flags
	public enum LoopingAudio{None, MenuMusic, LvMusic1, Ambience1 }

	//static vars
	static SoundManager s_Instance = null;
	/// <summary>
	/// Size of the one-shot pool, so at most five effects can overlap. CleanAudioArray and the
	/// Sound methods loop up to this count, not up to the array's length.
	/// </summary>
	const int MAX_AUDIO_ARRAY = 5;
	AudioSource[] _audioArray = null;
	/// <summary>
	/// Static, so it is shared by every SoundManager component; OnApplicationQuit stops it and sets
	/// it back to null.
	/// </summary>
	static AudioSource as_loopAudio = null;

	//vars
	bool _isMute = false;
	bool _isInited = false;
	/// <summary>
	/// Holds the track last started by PlayMenuMusic or PlayLvLoop, so a second request for the
	/// same track is skipped. Init and StopLoopPlay reset it to None.
	/// </summary>
	LoopingAudio _currentPlaying;


	//given audios
	AudioClip _acCOMMON_Click;
	AudioClip _acBallCollict1;
	AudioClip _acBallCollict2;
	AudioClip _acBallCollict3;
	AudioClip _acBallKick1;
	AudioClip _acBallKick2;
	AudioClip _acBallKick3;
	AudioClip _acSliding1;
	AudioClip _acWhistle01;
	AudioClip _acSliding2;	//수정내용: 2013.10.12
	AudioClip _acCrowd_Miss;
	AudioClip _acCatchBall;

	AudioClip _acAmbience1;
	AudioClip _acMenuMusic;

	AudioClip _acCheer1;
	AudioClip _acCheer2;
	AudioClip _acTackle;
	AudioClip _acOvation1;
	AudioClip _acOvation2;
	AudioClip _acOvation3;



	/// <summary>
	/// The first access searches the scene with FindObjectOfType; if none is found it creates a
	/// GameObject named "SoundManager" with this component. Either way the result is cached in
	/// s_Instance. A newly created instance is not initialised, so callers still need Init.
	/// </summary>
	public static SoundManager instance { //Singletone
		get{
			if( s_Instance == null ){
				s_Instance = FindObjectOfType(typeof(SoundManager)) as SoundManager;

				//if still null, create it
				if( s_Instance == null ){
					GameObject go = new GameObject("SoundManager");
					s_Instance = go.AddComponent(typeof(SoundManager)) as SoundManager;
				}
			}
			return s_Instance;
		}
	}//---------------------

	
	//##[ MonoBehaviour event functions ]##---------------------

	void OnApplicationQuit(){
		CleanAudioArray();
		if( as_loopAudio ){
			as_loopAudio.Stop();
			as_loopAudio.clip = null;
			as_loopAudio = null;
		}
		// Clearing the static means a later access searches for or creates an instance again.
		s_Instance = null;
	}//---------------------

	void Awake(){
		// Keeps this object, along with its pooled sources and loaded clips, alive across scene
		// loads.
		DontDestroyOnLoad( this );
	}//---------------------

	

	//##[ SoundManager main ]##---------------------

	//must be called once and only once before using thie class
	public void Init(){
		// Makes repeated calls no-ops. Without this guard, each call would add one more loop
		// source and five more pool sources to the GameObject.
		if( _isInited ){
			return;
		}
	
		//create AudioSources
		as_loopAudio = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;

		// All pool sources sit on this same GameObject, next to the loop source.
		_audioArray = new AudioSource[MAX_AUDIO_ARRAY];
		for( int i = 0; i < MAX_AUDIO_ARRAY; i++ ){
			_audioArray[i] = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
		}

		//set audios
		_acCOMMON_Click = Resources.Load("SOUND/COMMON_Click") as AudioClip;
		// A missing clip is only logged and its field stays null; the matching Sound method then
		// plays nothing, because it tests the clip before PlayOneShot.
		if( !_acCOMMON_Click ) Debug.Log("none SOUND/COMMON_Click");
		
		// The hard cast passes a null result through, but it throws if the asset at this path is
		// not an AudioClip.
		_acBallCollict1 = (AudioClip)Resources.Load("SOUND/BallPW01");
		if( _acBallCollict1 == null ) Debug.Log("none SOUND/BallPW01" );

		_acBallCollict2 = (AudioClip)Resources.Load("SOUND/BallPW02");
		if( _acBallCollict2 == null ) Debug.Log("none SOUND/BallPW02" );

		_acBallCollict3 = (AudioClip)Resources.Load("SOUND/BallPW03");
		if( _acBallCollict3 == null ) Debug.Log("none SOUND/BallPW03" );


		_acBallKick1 = (AudioClip)Resources.Load("SOUND/BallBounce01");
		if( _acBallKick1 == null ) Debug.Log("none SOUND/BallBounce01" );

		_acBallKick2 = (AudioClip)Resources.Load("SOUND/BallBounce02");
		if( _acBallKick2 == null ) Debug.Log("none SOUND/BallBounce02" );

		_acBallKick3 = (AudioClip)Resources.Load("SOUND/BallBounce03");
		if( _acBallKick3 == null ) Debug.Log("none SOUND/BallBounce03" );

		_acSliding1 = (AudioClip)Resources.Load("SOUND/Sliding");
		if( _acSliding1 == null ) Debug.Log("none SOUND/Sliding" );
		
		_acSliding2 = (AudioClip)Resources.Load("SOUND/Sliding2");
		if( _acSliding2 == null ) Debug.Log("none SOUND/Sliding2" );

		_acWhistle01 = (AudioClip)Resources.Load("SOUND/Ref_Whistle_01");
		if( _acWhistle01 == null ) Debug.Log("none SOUND/Ref_Whistle_01" );

		_acCrowd_Miss = (AudioClip)Resources.Load("SOUND/Crowd_Miss");
		if( _acCrowd_Miss == null ) Debug.Log("none SOUND/Crowd_Miss" );

		_acCatchBall = (AudioClip)Resources.Load("SOUND/CatchBall");
		if( _acCatchBall == null ) Debug.Log("none SOUND/CatchBall" );


		_acCheer1 = (AudioClip)Resources.Load("SOUND/Cheer1");
		if( _acCheer1 == null ) Debug.Log("none SOUND/Cheer1" );

		_acCheer2 = (AudioClip)Resources.Load("SOUND/Cheer2");
		if( _acCheer2 == null ) Debug.Log("none SOUND/Cheer2" );

		_acTackle = (AudioClip)Resources.Load("SOUND/Tackle0");
		if( _acTackle == null ) Debug.Log("none SOUND/Tackle0" );

		_acOvation1 = (AudioClip)Resources.Load("SOUND/Ovation1");
		if( _acOvation1 == null ) Debug.Log("none SOUND/Ovation1" );

		_acOvation2 = (AudioClip)Resources.Load("SOUND/Ovation2");
		if( _acOvation2 == null ) Debug.Log("none SOUND/Ovation2" );

		_acOvation3 = (AudioClip)Resources.Load("SOUND/Ovation3");
		if( _acOvation3 == null ) Debug.Log("none SOUND/Ovation3" );

		//init others
		_currentPlaying = LoopingAudio.None;

		//flag to avoid two calls
		_isInited = true;
	}//---------------------

	public void PlayMenuMusic(){
		if( !as_loopAudio ) return;

		if( _currentPlaying != LoopingAudio.MenuMusic ){
			// Pauses the current track before its clip is swapped; Play then starts the new clip
			// from its beginning.
			as_loopAudio.Pause();

			// The music clip is loaded on the first request only and stays cached in the field for
			// later calls.
			if( _acMenuMusic == null ) _acMenuMusic = (AudioClip) Resources.Load("SOUND/Choose your Team");

			as_loopAudio.clip = _acMenuMusic;
			as_loopAudio.volume = 0.8f;
			as_loopAudio.loop = true;
			as_loopAudio.Play();

			_currentPlaying = LoopingAudio.MenuMusic;
		}
	}//---------------------

	public void PlayLvLoop(){
		if( !as_loopAudio ) return;

		if( _currentPlaying != LoopingAudio.LvMusic1 ){
			as_loopAudio.Pause();
			
			if( _acAmbience1 == null ) _acAmbience1 = (AudioClip) Resources.Load("SOUND/LvMusic1");

			as_loopAudio.clip = _acAmbience1;
			// The level loop plays at half the menu music volume (0.4 against 0.8).
			as_loopAudio.volume = 0.4f;
			as_loopAudio.loop = true;
			as_loopAudio.Play();

			_currentPlaying = LoopingAudio.LvMusic1;
		}
	}//---------------------

	/** This is similar to Pause, so that you must provide an audio clip before calling this again.
	 */
	public void StopLoopPlay(){
		if( as_loopAudio ){
			// Resetting to None lets a later PlayMenuMusic or PlayLvLoop start its track again
			// even if it is the same one. The cached clip stays assigned to the source.
			_currentPlaying = LoopingAudio.None;
			as_loopAudio.Stop();
		}
	}//---------------------

	/// <summary>
	/// Stops every pool source, detaches its clip and clears its slot, while the array object
	/// itself stays allocated. It then drops seven of the cached clip references; the others stay
	/// loaded.
	/// </summary>
	void CleanAudioArray(){
		if( _audioArray != null ){
			for( int i = 0; i < MAX_AUDIO_ARRAY; i++ ){
				_audioArray[i].Stop();
				_audioArray[i].clip = null;
				_audioArray[i] = null;
			}
		}

		_acBallCollict2 = null;
		_acBallCollict1 = null;
		_acSliding1 = null;
		_acWhistle01 = null;
		_acSliding2 = null;
		_acBallCollict3 = null;
		_acCrowd_Miss = null;
	}//---------------------

	public void MuteSound( bool TorF ){
		// Mutes or unmutes both the effect pool and the music source, and checks each for null
		// first.
		if( _audioArray != null && _audioArray.Length >= MAX_AUDIO_ARRAY ){
			for( int i = 0; i < MAX_AUDIO_ARRAY; i++ ){
				_audioArray[i].mute = TorF;
			}
		}

		if( as_loopAudio != null ){
			as_loopAudio.mute = TorF;
		}
	}//---------------------

	public void MuteMusic( bool TorF ){
		// Affects only the music source, so sound effects stay audible.
		as_loopAudio.mute = TorF;
	}//---------------------

	public void MuteAudioListener( bool TorF ){
		// AudioListener.volume is global, so this silences every source in the game, not just the
		// ones owned here. _isMute records the choice for the isMute property.
		if( TorF ) AudioListener.volume = 0;
		else AudioListener.volume = 1;

		_isMute = TorF;
	}//---------------------

	public bool isMute{
		get{ return _isMute; }
	}//---------------------

	public void SoundButtonTap(){
		if( _audioArray == null ) return;

		// Uses the first source that is not playing. For example, if sources 0 and 1 are busy the
		// click goes to source 2; if all five are busy the click is dropped. The break keeps it to
		// one source per call.
		for( int i = 0; i < MAX_AUDIO_ARRAY; i++ ){
			if( !_audioArray[i].isPlaying ){
				// This rolloff setting stays on the chosen source, so later effects that land on
				// that source use it too.
				_audioArray[i].rolloffMode = AudioRolloffMode.Linear;
				if( _acCOMMON_Click ) _audioArray[i].PlayOneShot(_acCOMMON_Click, 1f);
				break;
			}
		}
	}//---------------------

	public void SoundWhistle01(){
		if( _audioArray == null ) return;

		for( int i = 0; i < MAX_AUDIO_ARRAY; i++ ){
			if( !_audioArray[i].isPlaying ){
				if( _acWhistle01 ) _audioArray[i].PlayOneShot(_acWhistle01, 1f);
				break;
			}
		}
	}//---------------------

	public void SoundCatchBall(){
		if( _audioArray == null ) return;

		for( int i = 0; i < MAX_AUDIO_ARRAY; i++ ){
			if( !_audioArray[i].isPlaying ){
				// Played at 0.7 volume, quieter than most effects; SoundCrowd_Miss uses the same
				// level.
				if( _acCatchBall ) _audioArray[i].PlayOneShot(_acCatchBall, 0.7f);
				break;
			}
		}
	}//---------------------

	public void SoundCheer1(){
		if( _audioArray == null ) return;

		for( int i = 0; i < MAX_AUDIO_ARRAY; i++ ){
			if( !_audioArray[i].isPlaying ){
				if( _acCheer1 ) _audioArray[i].PlayOneShot(_acCheer1, 1f);
				break;
			}
		}
	}//---------------------

	public void SoundCheer2(){
		if( _audioArray == null ) return;

		for( int i = 0; i < MAX_AUDIO_ARRAY; i++ ){
			if( !_audioArray[i].isPlaying ){
				if( _acCheer2 ) _audioArray[i].PlayOneShot(_acCheer2, 1f);
				break;
			}
		}
	}//---------------------

	public void SoundTackle(){
		if( _audioArray == null ) return;

		for( int i = 0; i < MAX_AUDIO_ARRAY; i++ ){
			if( !_audioArray[i].isPlaying ){
				// Same pool rule: the tackle sound is silently dropped when all five sources are
				// busy.
				if( _acTackle ) _audioArray[i].PlayOneShot(_acTackle, 1f);
				break;
			}
		}
	}//---------------------

	public void SoundOvation1(){
		if( _audioArray == null ) return;
		
		for( int i = 0; i < MAX_AUDIO_ARRAY; i++ ){
			if( !_audioArray[i].isPlaying ){
				if( _acOvation1 ) _audioArray[i].PlayOneShot(_acOvation1, 1f);
				break;
			}
		}
	}//---------------------

	public void SoundOvation2(){
		if( _audioArray == null ) return;
		
		for( int i = 0; i < MAX_AUDIO_ARRAY; i++ ){
			if( !_audioArray[i].isPlaying ){
				if( _acOvation2 ) _audioArray[i].PlayOneShot(_acOvation2, 1f);
				break;
			}
		}
	}//---------------------

	public void SoundOvation3(){
		if( _audioArray == null ) return;
		
		for( int i = 0; i < MAX_AUDIO_ARRAY; i++ ){
			if( !_audioArray[i].isPlaying ){
				if( _acOvation3 ) _audioArray[i].PlayOneShot(_acOvation3, 1f);
				break;
			}
		}
	}//---------------------

	public void SoundSliding1(){
		if( _audioArray == null ) return;

		for( int i = 0; i < MAX_AUDIO_ARRAY; i++ ){
			if( !_audioArray[i].isPlaying ){
				if( _acSliding1 ) _audioArray[i].PlayOneShot(_acSliding1, 1f);
				break;
			}
		}
	}//---------------------

	public void SoundSliding2(){
		if( _audioArray == null ) return;
		
		for( int i = 0; i < MAX_AUDIO_ARRAY; i++ ){
			if( !_audioArray[i].isPlaying ){
				// The opponent unit calls this each time it starts a leap or swoop, so one catch
				// attempt takes one pool slot.
				if( _acSliding2 ) _audioArray[i].PlayOneShot(_acSliding2, 1f);
				break;
			}
		}
	}//---------------------

	public void SoundCrowd_Miss(){
		if( _audioArray == null ) return;
		
		for( int i = 0; i < MAX_AUDIO_ARRAY; i++ ){
			if( !_audioArray[i].isPlaying ){
				if( _acCrowd_Miss ) _audioArray[i].PlayOneShot(_acCrowd_Miss, 0.7f);
				break;
			}
		}
	}//---------------------

	public void SoundBallCollict01(){
		if( _audioArray == null ) return;
		
		for( int i = 0; i < MAX_AUDIO_ARRAY; i++ ){
			if( !_audioArray[i].isPlaying ){
				// The three collision sounds are separate methods with no random choice here, so
				// the caller decides which one plays.
				if( _acBallCollict1 ) _audioArray[i].PlayOneShot(_acBallCollict1, 1f);
				break;
			}
		}
	}//---------------------

	public void SoundBallCollict02(){
		if( _audioArray == null ) return;

		for( int i = 0; i < MAX_AUDIO_ARRAY; i++ ){
			if( !_audioArray[i].isPlaying ){
				if( _acBallCollict2 ) _audioArray[i].PlayOneShot(_acBallCollict2, 1f);
				break;
			}
		}
	}//---------------------

	public void SoundBallCollict03(){
		if( _audioArray == null ) return;

		for( int i = 0; i < MAX_AUDIO_ARRAY; i++ ){
			if( !_audioArray[i].isPlaying ){
				if( _acBallCollict3 ) _audioArray[i].PlayOneShot(_acBallCollict3, 1f);
				break;
			}
		}
	}//---------------------

	public void SoundBallKick01(){
		if( _audioArray == null ) return;
		
		for( int i = 0; i < MAX_AUDIO_ARRAY; i++ ){
			if( !_audioArray[i].isPlaying ){
				if( _acBallKick1 ) _audioArray[i].PlayOneShot(_acBallKick1, 1f);
				break;
			}
		}
	}//---------------------

	public void SoundBallKick02(){
		if( _audioArray == null ) return;
		
		for( int i = 0; i < MAX_AUDIO_ARRAY; i++ ){
			if( !_audioArray[i].isPlaying ){
				if( _acBallKick2 ) _audioArray[i].PlayOneShot(_acBallKick2, 1f);
				break;
			}
		}
	}//---------------------

	public void SoundBallKick03(){
		if( _audioArray == null ) return;
		
		for( int i = 0; i < MAX_AUDIO_ARRAY; i++ ){
			if( !_audioArray[i].isPlaying ){
				// Like every effect method, this needs Init to have filled the pool first, and
				// plays at full volume.
				if( _acBallKick3 ) _audioArray[i].PlayOneShot(_acBallKick3, 1f);
				break;
			}
		}
	}//---------------------

}//---------------------
