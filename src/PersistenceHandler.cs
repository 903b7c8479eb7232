/*
 * Persists across scene loads and holds the settings, the level list, the active level index and
 * the music playback. Its instance is found on first access and cached. Awake requires a
 * UIInteractivePanel on the same object and reads the music flag from PlayerPrefs. It also trims
 * the level list when a LiteVersionHandler marks a lite build. Music fades are done by revealing
 * or hiding that panel. When a fade-out finishes, the audio stops and any queued track is started.
 */
using UnityEngine;

public class PersistenceHandler : MonoBehaviour {
  
  public const string prefsKeyMusicEnabled="MusicEnabled";
  public const string prefsKeyExtendedGameMode="ExtendedGameMode";
  public const string GameWebsiteURL="http://apps.telrazo.org/";   
  const string FullVersionURL="https://play.google.com/store/apps/details?id=org.telrazo.YetisportsRemake";



  public UIInteractivePanel musicPlayer;
  public bool musicEnabled;
  public bool titleScreenShown=false;
  
  public bool allowOnline=false;
  public bool isLiteVersion=false;

	public TextAsset[] levelInfoAssets;
	public AudioClip musicInMenuTrackToPlay;
	public AudioClip musicInGameTrackToPlay;
	
	int _activeLevelIndex=0;
	bool _genuine=true;
	
	// music transition stuff
	AudioClip nextTrack;
	float nextVolume;
	bool _musicPaused;

  // used for singleton implementation
  static PersistenceHandler _instance=null;

  /// <summary>
  /// The scene search runs only while the cache is empty; if no instance exists, this returns null
  /// and searches again on the next access.
  /// </summary>
  public static PersistenceHandler instance {
    get {
      if(_instance==null) {
        _instance=GameObject.FindObjectOfType(typeof(PersistenceHandler)) as PersistenceHandler;
      }
      return _instance;
    }
  }


  void Awake () {
    DontDestroyOnLoad(this);
    musicPlayer=this.gameObject.GetComponent<UIInteractivePanel>();
    
    if(musicPlayer==null) 
      throw new System.Exception("PersistenceHandler: Musicplayer pseudopanel not found !!!");
      
    // A missing key defaults to 1, so music is on unless a zero has been stored.
    musicEnabled=PlayerPrefs.GetInt(prefsKeyMusicEnabled,1)!=0;

    LiteVersionHandler lvh=GameObject.FindObjectOfType(typeof(LiteVersionHandler)) as LiteVersionHandler; 
    if(lvh!=null) {
      this.isLiteVersion=!lvh.isFullVersion;
      if(isLiteVersion) {
        // With 10 level assets and a limit of 2, the array is cut to 2 entries; a list already
        // shorter than the limit keeps its length.
        System.Array.Resize<TextAsset>(ref levelInfoAssets,Mathf.Min(levelInfoAssets.Length,lvh.liteLevelCountLimit));
      }
    }
    
    genuine=true;

  }

  public void OpenAppStoreURL() {
    if(Application.internetReachability!=NetworkReachability.NotReachable) {
      Application.OpenURL(FullVersionURL);
    }
  }
  
  
  // Level management methods
  public int NextLevel() {
    // Wraps around: with 3 levels, index 2 goes back to 0.
    if((_activeLevelIndex+1)<levelInfoAssets.Length) {
      _activeLevelIndex++;
    } else {
      _activeLevelIndex=0;
    }
    return _activeLevelIndex;       
  }
  
  public int PreviousLevel() {
    if(_activeLevelIndex>0) {
      _activeLevelIndex--;
    } else {
      // From index 0 this wraps to the last level; with an empty list it gives -1.
      _activeLevelIndex=levelInfoAssets.Length-1;
    }
    return _activeLevelIndex;    
  }
  
  public int activeLevelIndex {
    get {
      return _activeLevelIndex;
    }
    set {
      // Out-of-range values are ignored; with 3 levels, setting 5 or -1 leaves the index
      // unchanged.
      if(value<levelInfoAssets.Length && value >=0) {
        _activeLevelIndex=value;      
      }
    }
  }
  
  public bool isLastLevel {
    get {
      return _activeLevelIndex==(levelInfoAssets.Length-1);
    }
  }
  
  public TextAsset activeLevelInfoAsset {
    get {
      // Returns null when the index is past the end, for example when the list is empty.
      if(_activeLevelIndex<levelInfoAssets.Length) {
        return levelInfoAssets[_activeLevelIndex];
      } else {
        return null;
      }
    }
  }

  public TextAsset nextLevelInfoAsset {
    get {
      if(isLastLevel) {
        return null;
      }
      return levelInfoAssets[_activeLevelIndex+1];
    }
  }

  public int levelCount {
    get {
		  return levelInfoAssets.Length;
		}
	}
		

  public bool genuine {
    get {
      return _genuine;
    }
    set {
      _genuine=value;      
    }
  }

  public AudioClip musicTrack {
    set {
      audio.clip=value;    
    }
    get {
      return audio.clip;
    }
  }
  
  public void MusicPause() {
    // The paused flag is set only if music was actually playing, so MusicUnpause restarts playback
    // only after a real pause.
    if(audio.isPlaying) {
      _musicPaused=true;
      audio.Pause();
    }
  }
  
  public void MusicUnpause() {
    if(musicPaused) {
      _musicPaused=false;
      audio.Play();
    }
  }
  
  public bool musicPaused {
    get {
      return _musicPaused;
    }
  }
  
  public void MusicFadeIn() {
  	// Fading in requires an unpaused, loaded and silent source. It clears nextTrack so that no
  	// queued track remains pending.
  	if(!musicPaused && audio.clip!=null && !audio.isPlaying) {
		  nextTrack=null;
		  MusicFade(true);
		}
  }

  public void MusicFadeOut() {
    if(audio.clip!=null && audio.isPlaying) {
      MusicFade(false);
    }
    		
  }
  
  private void MusicFade(bool fadeIn) {
    if(fadeIn) {
      audio.Play();
      musicPlayer.Reveal();
    } else {
      // The temporary delegate stops the audio only after the hide transition has finished, so the
      // fade is heard before playback stops.
      musicPlayer.AddTempTransitionDelegate(OnMusicFadeOutDone);
      musicPlayer.Hide();
    }
  }
  
  private void OnMusicFadeInDone(UIPanelBase panel, EZTransition trans) {
  }

  private void OnMusicFadeOutDone(UIPanelBase panel, EZTransition trans) {
  
    audio.Stop();
    // The queued track replaces the clip; when none is queued, the source is left without a clip
    // and stays silent.
    audio.clip=nextTrack;
    
    if(nextTrack!=null) {
      MusicFade(true);    
    }
    
  }

  
}
