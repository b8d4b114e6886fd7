/*
 * Plays a scene's scripted dialogue from the rows of a Dialogen sheet. On every scene load, the
 * rows whose Scene matches SceneInfo's scene number are copied in order into _currentSceneData,
 * and reading starts at row 0 after 0.2 s. ReadLine turns a row's Trigger into a state: "direct"
 * plays at once, "Input" waits for a matching Input call from an actor, and "wait" counts down
 * first. Update counts _timeRemaining down and, when it runs out, advances _sheetLineNum and reads
 * the next row. ReadLine, PlayDialogue, Update and Input therefore all share the row index, the
 * state and the timer.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

namespace NorsaRa.AvaAndTrix
{
    public class DialogueManager_3 : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake; a later copy destroys its own component in Awake and
        /// leaves this reference unchanged.
        /// </summary>
        public static DialogueManager_3 Instance;

        [FormerlySerializedAs("File")]
        [SerializeField]
        private Dialogen _file;

        [FormerlySerializedAs("AudioSource")]
        [SerializeField]
        private AudioSource _audioSource;

        [FormerlySerializedAs("AudioDB")]
        [SerializeField]
        private DialogueDatabase _audioDB;

        /// <summary>
        /// Rows of the current scene in sheet order; _sheetLineNum indexes into this list.
        /// </summary>
        private System.Collections.Generic.List<DialogenData> _currentSceneData;

        public enum DialogueState
        {
            waitfornextline,
            pause,
            input,
            ready
        };

        /// <summary>
        /// Actor name that Input must receive while State is input.
        /// </summary>
        private string _expectingInputFrom = string.Empty;

        /// <summary>
        /// ready means idle between rows or finished; waitfornextline and pause are timed by
        /// Update; input waits for an Input call.
        /// </summary>
        public DialogueState State = DialogueState.ready;

        private bool _paused;
        /// <summary>
        /// Set by Suspend; while true, ReadLine and PlayDialogue return at once, and only a scene
        /// load with restartExperiment at 0 clears it.
        /// </summary>
        private bool _suspended;
        private int _currentScene;
        private int _sheetLineNum;
        /// <summary>
        /// Holds the 1-based frame from an Input row, with 0 meaning none.
        /// </summary>
        private int _frameOnInput; //Frame to move to on input
        /// <summary>
        /// Seconds left for the current timed state: the clip length after PlayDialogue, or a wait
        /// row's timestamp value.
        /// </summary>
        private float _timeRemaining;

        private void Awake()
        {
            if (Instance != null)
            {
                // Only this component is destroyed, not its GameObject.
                DestroyImmediate(this);
                return;
            }

            Instance = this;
        }

        private void Start()
        {
            SceneManager.sceneLoaded += SceneLoaded;
            // SceneLoaded ignores both arguments and reads the active scene, so this call runs the
            // load work for the scene present at startup.
            SceneLoaded(new Scene(), LoadSceneMode.Single);
        }

        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= SceneLoaded;
        }

        private void SceneLoaded(Scene loadedScene, LoadSceneMode loadSceneMode)
        {
            // PlayerPrefs.GetInt returns 0 when the key is missing, so suspension is lifted unless
            // restartExperiment holds a non-zero value.
            if (PlayerPrefs.GetInt("restartExperiment") == 0)
            {
                _suspended = false;
            }

            // The active scene name must contain an underscore; when its second part is "book",
            // the earlier dialogue rows and index are left as they were.
            if (SceneManager.GetActiveScene().name.Split('_')[1] == "book")
            {
                return;
            }

            if (!SceneInfo.Instance)
            {
                return;
            }

            _audioSource.Pause();
            _paused          = false;

            if (_currentSceneData != null)
            {
                _currentSceneData.Clear();
            }
            else
            {
                _currentSceneData = new System.Collections.Generic.List<DialogenData>();
            }

            _currentScene = SceneInfo.Instance.GetSceneNum();
            // Rows keep their sheet order; a scene with no rows leaves the list empty, and
            // ReadLine then returns at once.
            for (int i = 0; i < _file.dataArray.Length; i++)
            {
                if (_file.dataArray[i].Scene == _currentScene)
                {
                    _currentSceneData.Add(_file.dataArray[i]);
                }
            }

            _audioSource.Stop();
            _sheetLineNum  = 0;

            // Reading starts after 0.2 s; a Suspend call before then makes ReadLine return without
            // doing anything.
            Invoke("ReadLine", 0.2f);
        }

        private void Update()
        {
            if (_paused)
            {
                return;
            }

            // Only the timed states count down; input and ready wait for an outside call.
            if (State == DialogueState.pause || State == DialogueState.waitfornextline)
            {
                _timeRemaining -= Time.deltaTime;

                // The check waits one frame past zero: with 0.05 s left and 0.02 s frames it is
                // -0.01 on the third frame and fires on the fourth at -0.03.
                if (_timeRemaining <= -Time.deltaTime) // Delay a bit so we can be sure the sound is ready to start again
                {
                    // A wait row's own line plays only after its countdown; the index then moves
                    // on and the following row is read at once.
                    if (State == DialogueState.pause)
                    {
                        PlayDialogue();
                    }

                    _sheetLineNum++;
                    State = DialogueState.ready;
                    ReadLine();
                }

                // Keeps DonderSpeaker_3's idle tips from firing while dialogue is timed.
                DonderSpeaker_3.NotIdle();
            }
        }

        //Calling this means we are no longer able to call ReadLine(). This is because a new scene is being loaded
        public void Suspend()
        {
            // Unlike Pause, this is not undone by Resume; only SceneLoaded clears it.
            _suspended = true;
            _audioSource.Pause();
        }

        public void Pause()
        {
            // Stops Update's countdown; the audio continues only after Resume.
            _paused = true;
            _audioSource.Pause();
        }

        public void Resume()
        {
            _paused = false;
            _audioSource.UnPause();
        }

        public void SkipDialogueLine()
        {
            // Moves on regardless of State, dropping any countdown in progress.
            _audioSource.Stop();
            _sheetLineNum++;
            State = DialogueState.ready;
            ReadLine();
        }

        //Called from actors
        public bool Input(string actor)
        {
            // Returns false for any other actor or state, so other actors' calls change nothing.
            if (State == DialogueState.input && actor == _expectingInputFrom)
            {
                InventoryAnimation.Instance.SlideOut();
                State = DialogueState.waitfornextline;
                DonderSpeaker_3.Stop();
                PlayDialogue();
                // _frameOnInput is 1-based with 0 meaning no frame change, e.g. Frame "4" becomes
                // SetFrame(3).
                if (_frameOnInput != 0)
                {
                    FrameManager.SetFrame(_frameOnInput - 1);
                }
                DonderSpeaker_3.NotIdle();
                return true;
            }

            return false;
        }

/// <summary>
/// Grabs the next line out of the spreadsheet and executes it
/// </summary>
private void ReadLine()
{
    if (_suspended)
    {
        return;
    }

    // With _sheetLineNum past the last row the call does nothing and State stays ready, which ends
    // the dialogue.
    if (_currentSceneData.Count <= _sheetLineNum || _currentSceneData.Count == 0)
    {
        return; // We're at the end of the dialogue
    }

    DialogenData currentData = _currentSceneData[_sheetLineNum];
    // True on the last row, used below to schedule the inventory slide-in.
    bool endOfData = _currentSceneData.Count == _sheetLineNum + 1;

    DonderSpeaker_3.NotIdle();
    // Any clip from the previous row is paused before this row decides whether to play.
    _audioSource.Pause();

    _frameOnInput = 0;
    // Frame must parse as an int; non-Input rows change the frame now, while Input rows defer the
    // change to Input.
    if (currentData.Frame != string.Empty && currentData.Trigger != "Input")
    {
        FrameManager.SetFrame(int.Parse(currentData.Frame) - 1);
    }
    else if (currentData.Frame != string.Empty)
    {
        _frameOnInput = int.Parse(currentData.Frame);
    }

    // Any other Trigger value leaves State at ready, so only SkipDialogueLine or a scene load
    // moves past that row.
    switch (currentData.Trigger)
    {
        case "direct":
            State = DialogueState.waitfornextline;
            PlayDialogue();
            break;
        case "Input":
            State = DialogueState.input;
            _expectingInputFrom = currentData.Actor;
            Actor.AwaitInput(currentData.Actor);
            break;
        case "wait":
            State          = DialogueState.pause;
            // The wait row's Timestamp serves as the delay, e.g. "0:02.5" waits 2.5 s.
            _timeRemaining = TimestampToFloat(currentData.Timestamp);
            break;
    }

    // If the last line has an inventory item, get it after the line
    if (endOfData)
    {
        AudioClip clip = _audioDB.GetAudioClip(currentData.Filename);

        if (clip && SceneInfo.Instance.SlideInInventory)
        {
            // The delay counts from this call: a 12 s clip with Timestamp "0:04.5" slides in after
            // 7.5 s, and without a Timestamp after 12 s.
            InventoryAnimation.Instance.Invoke("SlideIn", currentData.Timestamp != string.Empty ? clip.length - TimestampToFloat(currentData.Timestamp) : clip.length);
        }
    }
}

//Plays the audio and actor animation. This assumes that the current row has a filename attached to it
private void PlayDialogue()
{
    if (_suspended)
    {
        return;
    }

    // Reads the row at _sheetLineNum, which the caller has not yet advanced.
    DialogenData currentData = _currentSceneData[_sheetLineNum];
    bool endOfData = _currentSceneData.Count == _sheetLineNum + 1;
    // True when the next row reuses this row's audio file, so this row covers only a segment of
    // that file.
    bool sameAudio = endOfData ? false : _currentSceneData[_sheetLineNum + 1].Filename == currentData.Filename;
    DialogenData nextData = endOfData ? null : _currentSceneData[_sheetLineNum + 1];

    if (nextData != null && nextData.Trigger == "wait") // If next is a wait, skip that one
    {
        endOfData = _currentSceneData.Count == _sheetLineNum + 2;
        sameAudio = endOfData ? false : _currentSceneData[_sheetLineNum + 2].Filename == currentData.Filename;
        nextData = endOfData ? null : _currentSceneData[_sheetLineNum + 2];
    }

    float clipLength = 0f;

    // Audio plays when Filename is set, from Timestamp or else the whole clip. Otherwise, or with a
    // clip missing from the database, clipLength stays 0 and only text is shown.
    if (currentData.Filename != string.Empty)
    {
        AudioClip currentClip = _audioDB.GetAudioClip(currentData.Filename);

        if (currentClip == null)
        {
            Debug.LogError("Dialogue clip not found: Dialogue/" + currentData.Filename);
        }

        if (currentData.Timestamp != string.Empty && !endOfData && nextData.Timestamp != string.Empty && sameAudio)
        {
            // Segment of a shared file: timestamps "0:02.0" and "0:05.5" give 3.5 s.
            clipLength = TimestampToFloat(nextData.Timestamp) - TimestampToFloat(currentData.Timestamp);
        }
        else if (currentClip != null && currentData.Timestamp != string.Empty)
        {
            // Without a following segment the line runs to the clip end: a 10 s clip from "0:03.0"
            // gives 7 s.
            clipLength = currentClip.length - TimestampToFloat(currentData.Timestamp);
        }
        else if (currentClip != null)
        {
            clipLength = currentClip.length;
        }

        // Fix clip length == 0
        if (clipLength == 0f)
        {
            clipLength = 1f;
        }

        _audioSource.clip = currentClip;
        // Playback starts at the row's Timestamp, or at 0 without one.
        _audioSource.time = currentData.Timestamp != string.Empty ? TimestampToFloat(currentData.Timestamp) : 0;
        _audioSource.UnPause();
        _audioSource.Play();

        if (!_audioSource.isPlaying)
        {
            Debug.Log("Not playing audio?!");
        }

        // Wanneer het huidige audiofile in de volgende regel hetzelfde is, schedule de huidige regel om te stoppen
        //(vanuit de stream in de volgende regel te gaan kijken)
        if (!endOfData && sameAudio)
        {
            _audioSource.SetScheduledEndTime(clipLength + AudioSettings.dspTime);
        }
    }

    if (currentData.Text != string.Empty)
    {
        string text = currentData.Text;
        //Ugly fix to replace strings from CSV with actual \r\n newlines to display properly
        text = text.Replace(@"\r\n", System.Environment.NewLine);

        // A row with no Filename passes 0 as the duration to Actor.Speak.
        Actor.Speak(currentData.Actor, text, clipLength);
    }

    // Update advances a direct row once this elapses; a text-only row with 0 advances about one
    // frame later.
    _timeRemaining = clipLength;

    SoundManager.SuppressAmbient(clipLength, 0.5f);
}

private float TimestampToFloat(string timestr)
{
    float seconds = 0f;
    // Expects "m:s.f": "1:05.25" gives 60 + 5 + 25/100 = 65.25; a missing colon or dot logs an
    // error and returns 0.
    string[] time = timestr.Split(':');

    if (time.Length != 2)
    {
        // The number in the message is _sheetLineNum within the current scene's rows, not the
        // sheet's row number.
        Debug.LogError("TimestampToFloat: Wrong formatting on line " + _sheetLineNum + ". " + timestr);

        return 0f;
    }

    string[] decimalTime = time[1].Split('.');

    if (decimalTime.Length != 2)
    {
        Debug.LogError("TimestampToFloat: Wrong formatting on line " + _sheetLineNum + ". " + timestr);

        return 0f;
    }

    seconds += float.Parse(time[0]) * 60f;
    seconds += float.Parse(decimalTime[0]);
    // Divides by 10 to the power of the number of fraction digits, so "0:03.5" gives 3.5 and
    // "0:03.05" gives 3.05.
    seconds += float.Parse(decimalTime[1]) / Mathf.Pow(10, decimalTime[1].Length);

    return seconds;
}
    }
}
