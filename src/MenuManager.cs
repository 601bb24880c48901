/*
 * Switches between the main, options, pause, win and loss menus and the player HUD, and starts,
 * restarts or ends rounds by writing to ShipGameManager's shared state. Each frame Update records
 * whether the main or the pause menu is showing, so the options back button can return to it, then
 * GameEndings checks crash, escape, timeout and win conditions. Starting or replaying resets the
 * ship and cannon, clears the counters and unpauses. Ending a round pauses, mutes audio and writes
 * time and kill statistics into the result text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.InputSystem;

public class MenuManager : MonoBehaviour
{

    [Header("Back Button Info")]
    [SerializeField] private GameObject _previouslyActiveMenu;

    [Header("All Menu Items")]
    [SerializeField] private GameObject _mainMenu;
    [SerializeField] private GameObject _winMenu;
    [SerializeField] private GameObject _lossMenu;
    [SerializeField] private GameObject _pauseMenu;
    [SerializeField] private GameObject _optionsMenu;
    [SerializeField] private GameObject _loadingScreen;

    [SerializeField] private TextMeshProUGUI _winStatText;
    [SerializeField] private TextMeshProUGUI _lossStatText;

    [SerializeField] private Slider _volumeSlider;
    [SerializeField] private AudioListener _mainAudioListener;
    /// <summary>
    /// Captured in Start and restored on each start or replay, since ending a round sets the global
    /// volume to zero.
    /// </summary>
    private float _originalVolume;

    [Header("Non-Menu Items")]
    [SerializeField] private GameObject[] _playerHUD;

    public GameObject pauseMenu
    {
        get { return _pauseMenu; }
    }
    void Start()
    {
        // The serialized listener is replaced by whichever listener the scene holds; volume itself
        // is changed through the static AudioListener.volume.
        _mainAudioListener = FindObjectOfType<AudioListener>();
        _originalVolume = AudioListener.volume;
        _mainMenu.SetActive(true);
        _winMenu.SetActive(false);
        _lossMenu.SetActive(false);
        _pauseMenu.SetActive(false);
        _optionsMenu.SetActive(false);
        _loadingScreen.SetActive(false);
        for (int i = 0; i < _playerHUD.Length; i++)
        {
            _playerHUD[i].SetActive(false);
        }
    }

    private void Update()
    {
        if (_mainMenu.activeInHierarchy)
        {
            _previouslyActiveMenu = _mainMenu;
        }
        else if (_pauseMenu.activeInHierarchy)
        {
            _previouslyActiveMenu = _pauseMenu;
        }

        GameEndings();

    }

    public void GameStart(int difficulty)
    {
        // Only 1, 2 and 3 set limits; any other value keeps the previous kill and time limits.
        switch (difficulty)
        {
            case 1:
                ShipGameManager.instance.maxKillCount = 10;
                ShipGameManager.instance.maxPlayTime = 60;
                break;
            case 2:
                ShipGameManager.instance.maxKillCount = 30;
                ShipGameManager.instance.maxPlayTime = 300;
                break;
            case 3:
                ShipGameManager.instance.maxKillCount = 150;
                ShipGameManager.instance.maxPlayTime = 1200;
                break;
        }
        AudioListener.volume = _originalVolume;
        _mainMenu.SetActive(false);
        for (int i = 0; i < _playerHUD.Length; i++)
        {
            _playerHUD[i].SetActive(true);
        }
        // The loading screen counts scaled time, which resumes once the paused flag is cleared
        // below.
        StartCoroutine(LoadGame());

        ShipGameManager.instance._gunnerAI.ResetShip();
        ShipGameManager.instance._gunnerAI.ResetCannon();

        // The spawner's flag is cleared only when no rocks remain; otherwise the existing rocks
        // carry over.
        if (ShipGameManager.instance._spawner.existingRocks.Count == 0)
            ShipGameManager.instance._spawner._hasSpawned = false;

        ShipGameManager.instance.currentKillCount = 0;
        ShipGameManager.instance.currentPlayTime = 0;
        ShipGameManager.instance._isPaused = false;
    }

    public void GameEndings()
    {
        if (ShipGameManager.instance._isPaused)
            return;
        // Both ratios use integer division: with maxPlayTime 60, a time of 59.9 gives 59/60 = 0
        // and 60.2 gives 1, while 9 of 10 kills gives 0, so timeout means the time limit was
        // reached with kills still short.
        if (ShipGameManager.instance._gunnerAI._crashed || ShipGameManager.instance._gunnerAI._tooFar || ((int)ShipGameManager.instance.currentPlayTime / ShipGameManager.instance.maxPlayTime >= 1 && (ShipGameManager.instance.currentKillCount / ShipGameManager.instance.maxKillCount < 1)))
        {
            AudioListener.volume = 0f;
            ShipGameManager.instance._isPaused = true;
            // Crash wins over escape, then timeout; each flag is cleared after its message so the
            // next round does not end at once.
            if (ShipGameManager.instance._gunnerAI._crashed)
            {
                _lossStatText.text = "You Crashed into Earth\n";
                WriteInStats(_lossStatText);
                ShipGameManager.instance._gunnerAI._crashed = false;
            }
            else if (ShipGameManager.instance._gunnerAI._tooFar)
            {
                _lossStatText.text = "You Flew Too Far From Earth\n";
                WriteInStats(_lossStatText);
                ShipGameManager.instance._gunnerAI._tooFar = false;
            }
            else if (((int)ShipGameManager.instance.currentPlayTime / ShipGameManager.instance.maxPlayTime >= 1 && (ShipGameManager.instance.currentKillCount / ShipGameManager.instance.maxKillCount < 1)))
            {
                _lossStatText.text = "You Ran Out Of Time\n";
                WriteInStats(_lossStatText);
            } 
            _lossMenu.SetActive(true);
            for (int i = 0; i < _playerHUD.Length; i++)
            {
                _playerHUD[i].SetActive(false);
            }
            return;
        }
        // A win needs the kill limit reached before the time limit and a shot in progress;
        // OpenWinMenu then waits for that shot to finish.
        if (ShipGameManager.instance.currentKillCount / ShipGameManager.instance.maxKillCount >= 1 && (int)ShipGameManager.instance.currentPlayTime / ShipGameManager.instance.maxPlayTime < 1 && ShipGameManager.instance._gunnerAI._isFiring)
        {
            ShipGameManager.instance._gunnerAI.currentTarget = null;
            ShipGameManager.instance._gunnerAI.transform.rotation = ShipGameManager.instance._gunnerAI._ship.rotation;
            StartCoroutine(OpenWinMenu());
        }
    }
   
    private void WriteInStats(TextMeshProUGUI textBox)
    {
        // Writes minutes:seconds, time used as a percentage of the limit, then kills and their
        // percentage; 65.3 seconds with a 300-second limit writes 1:05.3 -- 21.8%.
        textBox.text += ((int)ShipGameManager.instance.currentPlayTime / 60).ToString("F0");
        textBox.text += ":";
        if (ShipGameManager.instance.currentPlayTime % 60f < 10)
            textBox.text += "0";
        textBox.text += (ShipGameManager.instance.currentPlayTime % 60f).ToString("F1");
        textBox.text += " -- ";
        textBox.text += ((ShipGameManager.instance.currentPlayTime / ShipGameManager.instance.maxPlayTime) * 100).ToString("F1");
        textBox.text += "%\n";

        textBox.text += ShipGameManager.instance.currentKillCount.ToString();
        textBox.text += " -- ";
        // The float cast avoids integer division, so 7 of 10 kills gives 70.0.
        textBox.text += ((float)ShipGameManager.instance.currentKillCount / ShipGameManager.instance.maxKillCount * 100).ToString("F1");
        textBox.text += "%";

    }

    IEnumerator OpenWinMenu()
    {
        // WaitUntil checks every frame, so the win menu appears only after the firing sequence
        // clears its handle.
        yield return new WaitUntil(() => ShipGameManager.instance._gunnerAI.fireCoroutine == null);

        AudioListener.volume = 0f;
        ShipGameManager.instance._isPaused = true;
        _winStatText.text = "";
        WriteInStats(_winStatText);
        _winMenu.SetActive(true);
        for (int i = 0; i < _playerHUD.Length; i++)
        {
            _playerHUD[i].SetActive(false);
        }
        // Cleared only here; the next round's win check needs FiringSequence to set it again.
        ShipGameManager.instance._gunnerAI._isFiring = false;
    }

    public void PlayAgain()
    {
        // Matches GameStart except that the previous round's difficulty limits are kept.
        _winMenu.SetActive(false);
        _lossMenu.SetActive(false);
        for (int i = 0; i < _playerHUD.Length; i++)
        {
            _playerHUD[i].SetActive(true);
        }
        StartCoroutine(LoadGame());
        AudioListener.volume = _originalVolume;
        ShipGameManager.instance._gunnerAI.ResetShip();
        ShipGameManager.instance._gunnerAI.ResetCannon();

        if (ShipGameManager.instance._spawner.existingRocks.Count == 0)
            ShipGameManager.instance._spawner._hasSpawned = false;

        ShipGameManager.instance.currentKillCount = 0;
        ShipGameManager.instance.currentPlayTime = 0;
        ShipGameManager.instance._isPaused = false;

    }

    public void ReturnToMainMenu()
    {
        // The paused flag stays set, so the game remains frozen until GameStart clears it.
        ShipGameManager.instance._gunnerAI.ResetCannon();
        _winMenu.SetActive(false);
        _lossMenu.SetActive(false);
        _pauseMenu.SetActive(false);
        _mainMenu.SetActive(true);
    }

    public void PauseMenuOpened()
    {
        // While this is set, GunnerAI skips its updates and ShipGameManager holds the time scale
        // at zero.
        ShipGameManager.instance._isPaused = true;
        _pauseMenu.SetActive(true);
        for (int i = 0; i < _playerHUD.Length; i++)
        {
            _playerHUD[i].SetActive(false);
        }
    }

    public void ResumeGame()
    {
        _pauseMenu.SetActive(false);
        for (int i = 0; i < _playerHUD.Length; i++)
        {
            _playerHUD[i].SetActive(true);
        }
        if (ShipGameManager.instance._spawner.existingRocks.Count == 0)
            ShipGameManager.instance._spawner._hasSpawned = false;
        
        ShipGameManager.instance._isPaused = false;
    }

    public void OpenOptionsMenu()
    {
        _previouslyActiveMenu.SetActive(false);
        _optionsMenu.SetActive(true);
    }

    public void BackButton()
    {
        _previouslyActiveMenu.SetActive(true);
        _optionsMenu.SetActive(false);
    }

    public void CloseGame()
    {
        Application.Quit();
    }

    private IEnumerator LoadGame()
    {
        _loadingScreen.SetActive(true);
        // WaitForSeconds uses scaled time, so this second passes only while the game is unpaused.
        yield return new WaitForSeconds(1);
        _loadingScreen.SetActive(false);
    }

}
