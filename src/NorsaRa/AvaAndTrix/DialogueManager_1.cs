/*
 * Plays the current scene's dialogue from a data asset, one row after another. On each scene load
 * it keeps only the rows whose Scene column matches the scene number and reads the first one 0.2
 * seconds later. ReadLine applies a row's frame and trigger: "direct" plays at once, "Input" waits
 * for a click on the named Actor, and "wait" counts down before playing. PlayDialogue plays the
 * row's audio from its timestamp, shows the text through Actor.Speak and sets how long the line
 * lasts. Update counts that time down and then advances to the next row. Suspend stops new lines
 * from starting, and Pause freezes the countdown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;

namespace NorsaRa.AvaAndTrix
{
    public class DialogueManager_1 : MonoBehaviour
    {
        /// <summary>
        /// waitfornextline counts down a line that is playing, pause counts down before a row
        /// plays, input waits for a click, and ready means nothing is counting.
        /// </summary>
        public enum DialogueState
        {
            waitfornextline,
            pause,
            input,
            ready,
        }

        //Instance:
        public static DialogueManager_1 Instance;

        //Assignables;
        [FormerlySerializedAs("File")][SerializeField] private Dialogen_1 _file;
        [FormerlySerializedAs("audioSource")] [SerializeField] private AudioSource       _audioSource;
        /// <summary>
        /// Turns a row's Filename into an AudioClip.
        /// </summary>
        [FormerlySerializedAs("audioDB")] [SerializeField] private DialogueDatabase  _audioDB;

        //Private stuff:
        private List<Dialogen_1Data> _currentSceneData;
        /// <summary>
        /// _paused stops Update entirely, while _suspended only makes ReadLine and PlayDialogue
        /// return early.
        /// </summary>
        private bool                     _paused;
        /// <summary>
        /// _playingAudio is set after Play is called and _startedAudio once isPlaying is seen, so
        /// Update calls Play again every frame until playback has actually begun.
        /// </summary>
        private bool                     _playingAudio;
        private bool                     _suspended;
        private bool                     _startedAudio;
        private int                      _currentScene;
        /// <summary>
        /// Indexes the filtered list for this scene, not rows of the whole sheet.
        /// </summary>
        private int                      _sheetLineNum;
        /// <summary>
        /// Holds the 1-based frame of an Input row until the click arrives; 0 means none.
        /// </summary>
        private int                      _frameOnInput;
        private float                    _timeRemaining;
        public DialogueState State = DialogueState.ready;
        private string _expectingInputFrom = string.Empty;

        void Awake()
        {
            // Only the first manager becomes Instance; a later one removes just this component
            // with DestroyImmediate and leaves its GameObject.
            if (Instance != null)
            {
                DestroyImmediate(this);
                return;
            }
            Instance = this;
        }

        void Start()
        {
            SceneManager.sceneLoaded += SceneLoaded;
            // Called directly so the scene already open at start gets its lines; later loads
            // arrive through the event.
            SceneLoaded(new Scene(), LoadSceneMode.Single);
        }

        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= SceneLoaded;
        }

        private void SceneLoaded(Scene  loadedScene, LoadSceneMode loadSceneMode)
        {
            // A missing key reads as 0, so suspension is cleared unless "restartExperiment" is set
            // to something else.
            if (PlayerPrefs.GetInt("restartExperiment") == 0)
            { 
                _suspended = false;
            }
            // Without SceneInfo there is no scene number, so no lines are loaded and the earlier
            // state stays as it was.
            if (!SceneInfo.Instance)
            {
                return;
            }
            
            _audioSource.Pause();
            _paused = false;
            if (_currentSceneData != null)
            {
                _currentSceneData.Clear();
            }
            else
            {
                _currentSceneData = new List<Dialogen_1Data>();
            }
            _currentScene = SceneInfo.Instance.GetSceneNum();

            for (int i = 0; i < _file.dataArray.Length; i++)
            {
                // Scene is compared as text, so a row with "3" matches scene 3 but a row with "03"
                // does not.
                if (_file.dataArray[i].Scene == _currentScene.ToString())
                {
                    _currentSceneData.Add(_file.dataArray[i]);
                }
            }

            _audioSource.Stop();
            _sheetLineNum = 0;
            // ReadLine is invoked by name, so renaming that method silently stops the first line;
            // the flags below are reset before it runs.
            Invoke("ReadLine", 0.2f);
            _startedAudio = false;
            _playingAudio = false;
            Debug.Log("Scene " + _currentScene + ", lines: " + _currentSceneData.Count);
        }

        void Update()
        {
            if (_paused)
            {
                return;
            }
            if (_audioSource.isPlaying)
            {
                _startedAudio = true;
            }
            if (_playingAudio && !_startedAudio)
            {
                _audioSource.Play();
            }

            // A row with a 2.5 second duration reaches zero after about 2.5 seconds of unpaused
            // frames.
            if (State == DialogueState.pause || State == DialogueState.waitfornextline)
            {
                _timeRemaining -= Time.deltaTime;
                if (_timeRemaining <= 0)
                {
                    // A "wait" row plays its own dialogue once its delay runs out; the index then
                    // moves straight on to the next row.
                    if (State is DialogueState.pause)
                    {
                        PlayDialogue();
                    }
                    _sheetLineNum++;
                    State = DialogueState.ready;
                    ReadLine();
                }

                DonderSpeaker_1.NotIdle();
            }
        }

        /// <summary>
        /// After the current countdown ends, State becomes ready and ReadLine reads nothing more,
        /// so dialogue stops.
        /// </summary>
        public void Suspend()
        {
            _suspended = true;
            _audioSource.Pause();
        }

        public void Pause()
        {
            _paused = true;
            _audioSource.Pause();
        }

        public void Resume()
        {
            _paused = false;
            _audioSource.UnPause();
        }

        /// <summary>
        /// Returns true only in the input state for the expected actor; any other click is ignored
        /// and returns false.
        /// </summary>
        public bool Input(string actor)
        {
            Debug.Log("Input from actor "+actor);

            if ( State == DialogueState.input
                 && actor == _expectingInputFrom )
            {
                Debug.Log("expected input from this one");
                if (InventoryAnimation.Instance)
                {
                    InventoryAnimation.Instance.SlideOut();
                }
                State = DialogueState.waitfornextline;
                DonderSpeaker_1.Stop();
                PlayDialogue();
                if (_frameOnInput != 0)
                {
                    // The stored frame is 1-based, so a stored 3 sets frame index 2.
                    FrameManager.SetFrame((_frameOnInput-1));
                }
                DonderSpeaker_1.NotIdle();
                return true;
            }
            return false;
        }

        private void ReadLine()
        {
            _playingAudio = false;
            _startedAudio = false;
            if (_suspended)
            {
                return;
            }

            // When every row has been read, or the scene has none, State stays ready and nothing
            // more runs.
            if (_currentSceneData.Count == _sheetLineNum || _currentSceneData.Count == 0)
            { 
                Debug.Log("no lines or last, scene: " + _currentScene);
                return;
            }

            Dialogen_1Data data    = _currentSceneData[_sheetLineNum];
            var            lastdata = _currentSceneData.Count == _sheetLineNum + 1;

            DonderSpeaker_1.NotIdle();
            _audioSource.Pause();
            _frameOnInput = 0;
            //Set Frame
            if (data.Frame != string.Empty && data.Trigger != "Input")
            {
                FrameManager.SetFrame(int.Parse(data.Frame)-1);
            }
            else if (data.Frame != string.Empty )
            {
                _frameOnInput = int.Parse(data.Frame);
            }
            //Trigger
            switch (data.Trigger)
            {
                case "direct":
                    State = DialogueState.waitfornextline;
                    PlayDialogue();
                    break;
                case "Input":
                    State = DialogueState.input;  
                    _expectingInputFrom = data.Actor;
                    Actor.AwaitInput(data.Actor);
                    break;
                case "wait":
                    State = DialogueState.pause;
                    // The wait row's Timestamp is used as a delay, so "0:01.5" waits 1.5 seconds.
                    _timeRemaining = TimestampToFloat(data.Timestamp);
                    break;
            }
            
            //Inventory Reveal
            if (lastdata)
            {
                AudioClip clip = _audioDB.GetAudioClip(data.Filename);
                if ( clip && SceneInfo.Instance.SlideInInventory)
                {
                    InventoryAnimation.Instance.Invoke("SlideIn", data.Timestamp != string.Empty ? clip.length-TimestampToFloat(data.Timestamp) : clip.length ) ;
                }

            }
        }

        /// <summary>
        /// Works out the line's duration in tempTime, starts its audio, shows its text and loads
        /// the countdown Update uses.
        /// </summary>
        private void PlayDialogue()
        {
            if (_suspended)
            {
                return;
            }
            
            //Grab data
            Dialogen_1Data currentdata = _currentSceneData[_sheetLineNum];

            //Check for lastdata
            bool lastdata = _currentSceneData.Count == _sheetLineNum + 1;
            bool samefile =       !lastdata && _currentSceneData[_sheetLineNum+1].Filename == currentdata.Filename;
            Dialogen_1Data nextdata = lastdata ? null : _currentSceneData[_sheetLineNum+1];

            // A following "wait" row is skipped for timing, so this line is measured against the
            // row after it.
            if (nextdata != null && nextdata.Trigger == "wait")
            { 
                lastdata = _currentSceneData.Count == _sheetLineNum + 2;
                samefile = !lastdata && _currentSceneData[_sheetLineNum + 2].Filename == currentdata.Filename;
                nextdata = lastdata ? null : _currentSceneData[_sheetLineNum + 2];
            }
            
            //Prepare temptime
            float tempTime = 0;
            
            //Set Timestamp/audiofile
            if (currentdata.Filename != string.Empty)
            {
                AudioClip clip = _audioDB.GetAudioClip(currentdata.Filename);
                if (clip == null)
                {
                    Debug.LogError("Dialogue clip not found: Dialogue/"+currentdata.Filename);
                }

                // When the next row uses the same file, the duration is the gap between
                // timestamps, so "0:03.0" to "0:07.5" gives 4.5 seconds; otherwise it is the rest
                // of the clip from the timestamp, or the whole clip.
                if (currentdata.Timestamp != string.Empty && !lastdata && nextdata.Timestamp != "" && samefile
                   )
                { tempTime = (TimestampToFloat(nextdata.Timestamp) - TimestampToFloat(currentdata.Timestamp)) ;
                    
                } else if (clip != null && currentdata.Timestamp != string.Empty)
                {
                    tempTime = clip.length - TimestampToFloat(currentdata.Timestamp);
                }
                else if (clip != null)
                {
                    tempTime = clip.length;
                }

                // A zero duration, such as a missing clip or equal timestamps, becomes 1 second so
                // the countdown still ends.
                if (tempTime == 0)
                {
                    tempTime = 1;
                }

                _audioSource.clip = clip;
                _audioSource.time = currentdata.Timestamp != string.Empty ? TimestampToFloat(currentdata.Timestamp) : 0;
                _audioSource.UnPause();
                _audioSource.Play();
                _playingAudio = true;

                // Ending playback at the segment's end stops the shared file from running into the
                // next row, which restarts it from its own timestamp.
                if (!lastdata && samefile)
                {
                    _audioSource.SetScheduledEndTime(tempTime+AudioSettings.dspTime);
                }
            }

            //Set Speak
            if (currentdata.Text != string.Empty)
            {
                string displayText = currentdata.Text;
                // The sheet holds a literal backslash-r-backslash-n pair, which becomes a real
                // line break here.
                displayText = displayText.Replace("\\r\\n", System.Environment.NewLine);
                Actor.Speak(currentdata.Actor, displayText, tempTime);
            }

            _timeRemaining = tempTime;
            SoundManager.SuppressAmbient(tempTime, 0.5f);
        }

        /// <summary>
        /// Reads "m:s.f" into seconds, so "1:05.25" gives 60 + 5 + 0.25 = 65.25; a value without
        /// both separators, such as "1:05", logs an error and returns 0.
        /// </summary>
        private float TimestampToFloat(string timestr)
        {
            float time = 0;
            var  sec_ms_split = timestr.Split(':');
            if (sec_ms_split.Length != 2)
            {
                Debug.LogError("TimestampToFloat: Wrong formatting on line " + _sheetLineNum + ". " + timestr);
                return 0;
            }
            var ms_split = sec_ms_split[1].Split('.');
            if (ms_split.Length != 2)
            {
                Debug.LogError("TimestampToFloat: Wrong formatting on line " + _sheetLineNum + ". " + timestr);
                return 0;
            }
            
            time += float.Parse(sec_ms_split[0]) * 60; //minutes
            time += float.Parse(ms_split[0]); //seconds
            // The fraction is divided by 10 to the power of its digit count, so "5" gives 0.5 and
            // "250" gives 0.25.
            time += float.Parse(ms_split[1]) / Mathf.Pow(10, ms_split[1].Length); //milliseconds
            
            return time;
        }
    }
}
