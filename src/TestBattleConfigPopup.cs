/*
 * Edits test-battle settings: stage, three wave times, level limit and grade limit, through
 * dropdowns, sliders and input fields. The values are kept in configDatas and written as JSON to
 * tb.cnf under the persistent data path. LoadData reads the file when present and fills any
 * missing key from the defaults, so that UpdateView, called from Open, can read every key. Each
 * control event passes through an Update method that clamps the value, stores it in configDatas
 * and mirrors it back onto the controls. The level and grade limits are also pushed to TestBattle.
 * Hide writes the file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Json = MiniJSON.Json;
using Saga;
using UnityEngine;
using UnityEngine.UI;
using Extensions = Saga.Extensions;
using Image = UnityEngine.UI.Image;

namespace Saga
{
    public class TestBattleConfigPopup : MonoBehaviour
    {
        private const string CONFIG_FILE_NAME = "tb.cnf";

        [SerializeField]
        private TestBattle testBattle;

        [SerializeField]
        private Dropdown stageDropdown;

        [SerializeField]
        private List<Slider> waveTimeSliders;

        [SerializeField]
        private List<InputField> waveTimeInputFields;

        [SerializeField]
        private Slider levelLimitSlider;

        [SerializeField]
        private InputField levelLimitInputField;

        [SerializeField]
        private Dropdown gradeLimitDropdown;

        /// <summary>
        /// Keyed by ConfigType member names such as "WAVE_TIME_1". Values loaded from JSON may come
        /// back as any numeric type, so every read goes through ToInt.
        /// </summary>
        public Dictionary<string, object> configDatas = new Dictionary<string, object>();

        /// <summary>
        /// Defaults that LoadData uses for any key the file lacks.
        /// </summary>
        private Dictionary<ConfigType, object> initializeData = new Dictionary<ConfigType, object> {
            { ConfigType.STAGE, 1100 },
            { ConfigType.WAVE_TIME_1, 90 },
            { ConfigType.WAVE_TIME_2, 90 },
            { ConfigType.WAVE_TIME_3, 90 },
            { ConfigType.LEVEL_LIMIT, 50 },
            { ConfigType.GRADE_LIMIT, 12 },
        };

        /// <summary>
        /// Dropdown indexes map to stage IDs through this dictionary's enumeration order. Awake
        /// fills the options from Values and UpdateStage reads Keys, and the two match while the
        /// dictionary is left unchanged.
        /// </summary>
        private Dictionary<int, Dropdown.OptionData> stageList = new Dictionary<int, Dropdown.OptionData> {
            {1100, new Dropdown.OptionData("アースガルド")}, 
            {1300, new Dropdown.OptionData("森")},
            {1500, new Dropdown.OptionData("歯車ヘイム")},
            {1600, new Dropdown.OptionData("砂漠ヘイム")},
            {1700, new Dropdown.OptionData("溶岩")},
            {1800, new Dropdown.OptionData("氷")},
            {1900, new Dropdown.OptionData("ヘルヘイム")},
            {2100, new Dropdown.OptionData("旧草原")},
            {2110, new Dropdown.OptionData("湿原")},
            {2120, new Dropdown.OptionData("新草原")},
            {2200, new Dropdown.OptionData("山岳")},
            {2300, new Dropdown.OptionData("ビーチ")},
            {2400, new Dropdown.OptionData("街")},
            {2410, new Dropdown.OptionData("街(炎)")},
            {2500, new Dropdown.OptionData("遺跡")},
            {2600, new Dropdown.OptionData("天界宮殿")},
            {2700, new Dropdown.OptionData("天界草原")},
        };

        public void Open()
        {
            gameObject.SetActive(true);
            UpdateView();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            // Saves on every hide, including through the close button.
            SaveConfig();
        }

        private void Awake()
        {
            stageDropdown.options = stageList.Values.ToList();

            // Grade options come from TestBattle; index 0 stands for grade 1.
            gradeLimitDropdown.options = TestBattle.gradeList;
        }

        public void OnCloneButton()
        {
            Hide();
            SoundPlayer.Instance.PlayButtonCancel();
        }

        public void OnCharacterInitializeButton()
        {
            MessageBox.Show("全キャラクターを初期化します。\nよろしいですか？", (sender, result) =>
            {
                if (result == MessageBoxConst.MsgBoxResult.YES)
                {
                    testBattle.InitializeCharacterData();
                }
            }, MessageBoxConst.MsgBoxButton.YES_NO);
        }

        public void OnCharacterRandomButton(int _unitType)
        {
            // The int from the UI event is cast to UnitType, and its name appears in the
            // confirmation text.
            MessageBox.Show(string.Format("{0}をランダムで設定します。\nよろしいですか？", ((TestBattle.UnitType) _unitType).ToString()), (sender, result) =>
            {
                if (result == MessageBoxConst.MsgBoxResult.YES)
                {
                    testBattle.RandomCharacterData((TestBattle.UnitType)_unitType);
                }
            }, MessageBoxConst.MsgBoxButton.YES_NO);
        }

        public void OnStageDropdown()
        {
            // Passes the dropdown index, not the stage ID.
            UpdateStage(stageDropdown.value);
        }

        public void OnWaveTimeSlider(int _wave)
        {
            // Rounds the slider value to a whole number before clamping and storing it.
            UpdateWaveTime(_wave, Mathf.RoundToInt(waveTimeSliders[_wave].value));
        }

        public void OnWaveTimeInputField(int _wave)
        {
            UpdateWaveTime(_wave, waveTimeInputFields[_wave].text.ToInt());
        }

        public void OnResetWaveTimeButton()
        {
            for (int i = 0; i < 3; i++)
            {
                // 90 matches the wave-time defaults in initializeData.
                UpdateWaveTime(i, 90);
            }

            SoundPlayer.Instance.PlayButtonOK();
        }

        public void OnLevelLimitSlider()
        {
            UpdateLevelLimit(Mathf.RoundToInt(levelLimitSlider.value));
        }

        public void OnLevelLimitInputField()
        {
            UpdateLevelLimit(levelLimitInputField.text.ToInt());
        }

        public void OnGradeLimitDropdown()
        {
            // The dropdown index is zero-based and grades are one-based, so index 0 becomes grade
            // 1.
            UpdateGradeLimit(gradeLimitDropdown.value + 1);
        }

        public void LoadData()
        {
            if (System.IO.File.Exists(GetConfigFilePath()))
            {
                // Replaces configDatas entirely with the file contents. The cast requires the file
                // to hold a JSON object.
                configDatas = (Dictionary<string, object>) Json.Deserialize(System.IO.File.ReadAllText(GetConfigFilePath()));
            }

            // Adds defaults only for missing keys, keeping every value the file supplied.
            foreach (var pair in initializeData)
            {
                if (!configDatas.ContainsKey(pair.Key.ToString()))
                {
                    configDatas.Add(pair.Key.ToString(), pair.Value);
                }
            }
        }

        private void SaveConfig()
        {
            System.IO.File.WriteAllText(GetConfigFilePath(), Json.Serialize(configDatas));
        }

        public string GetConfigFilePath()
        {
            return Path.Combine(Application.persistentDataPath, CONFIG_FILE_NAME);
        }

        private void UpdateView()
        {
            // ステージ
            UpdateStage(stageList.Keys.ToList().IndexOf(configDatas[ConfigType.STAGE.ToString()].ToInt()));

            // 各波の時間
            for (int i = 0; i < 3; i++)
            {
                // Builds the enum name from i + 1, so wave 0 reads WAVE_TIME_1.
                ConfigType type = (ConfigType) System.Enum.Parse(typeof(ConfigType), string.Format("WAVE_TIME_{0}", i + 1));
                UpdateWaveTime(i, configDatas[type.ToString()].ToInt());
            }

            // レベルリミット
            UpdateLevelLimit(configDatas[ConfigType.LEVEL_LIMIT.ToString()].ToInt());

            // グレードリミット
            UpdateGradeLimit(configDatas[ConfigType.GRADE_LIMIT.ToString()].ToInt());
        }

        private void UpdateStage(int _stage)
        {
            // Converts the index to a stage ID. For example, index 2 gives 1500.
            int stageId = stageList.Keys.ToArray()[_stage]; 
            if (!configDatas.ContainsKey(ConfigType.STAGE.ToString()))
            {
                configDatas.Add(ConfigType.STAGE.ToString(), stageId);
            }
            configDatas[ConfigType.STAGE.ToString()] = stageId;
            // Also sets the dropdown, so UpdateView puts the loaded stage on screen.
            stageDropdown.value = _stage;
        }

        private void UpdateWaveTime(int _wave, int _time)
        {
            // Clamps to the slider's own range. For example, if the slider ran from 30 to 180, an
            // input of 200 would be stored as 180.
            if (_time < waveTimeSliders[_wave].minValue.ToInt())
            {
                _time = waveTimeSliders[_wave].minValue.ToInt();
            }
            else if (_time > waveTimeSliders[_wave].maxValue.ToInt())
            {
                _time = waveTimeSliders[_wave].maxValue.ToInt();
            }
            ConfigType type = (ConfigType) System.Enum.Parse(typeof(ConfigType), string.Format("WAVE_TIME_{0}", _wave + 1));
            if (!configDatas.ContainsKey(type.ToString()))
            {
                configDatas.Add(type.ToString(), _time);
            }
            configDatas[type.ToString()] = _time;
            // Writes both the slider and the input field, so the two controls show the same
            // clamped value.
            waveTimeSliders[_wave].value = _time;
            waveTimeInputFields[_wave].text = _time.ToString();
        }

        private void UpdateLevelLimit(int _levelLimit)
        {
            if (_levelLimit < levelLimitSlider.minValue.ToInt())
            {
                _levelLimit = levelLimitSlider.minValue.ToInt();
            }
            else if (_levelLimit > levelLimitSlider.maxValue.ToInt())
            {
                _levelLimit = levelLimitSlider.maxValue.ToInt();
            }
            if (!configDatas.ContainsKey(ConfigType.LEVEL_LIMIT.ToString()))
            {
                configDatas.Add(ConfigType.LEVEL_LIMIT.ToString(), _levelLimit);
            }
            configDatas[ConfigType.LEVEL_LIMIT.ToString()] = _levelLimit;
            levelLimitSlider.value = _levelLimit;
            levelLimitInputField.text = _levelLimit.ToString();
            // Pushes the clamped limit into TestBattle as well as into the stored config.
            testBattle.ChangeLevelLimit(_levelLimit);
        }

        private void UpdateGradeLimit(int _gradeLimit)
        {
            // Clamps between 1 and the key of the last entry in
            // CharacterConst.GRADE_TO_BORDER_COLOR.
            if (_gradeLimit < 1)
            {
                _gradeLimit = 1;
            }
            else if (_gradeLimit > CharacterConst.GRADE_TO_BORDER_COLOR.Last().Key)
            {
                _gradeLimit = CharacterConst.GRADE_TO_BORDER_COLOR.Last().Key;
            }
            if (!configDatas.ContainsKey(ConfigType.GRADE_LIMIT.ToString()))
            {
                configDatas.Add(ConfigType.GRADE_LIMIT.ToString(), _gradeLimit);
            }
            configDatas[ConfigType.GRADE_LIMIT.ToString()] = _gradeLimit;
            // Converts back to the dropdown's zero-based index.
            gradeLimitDropdown.value = _gradeLimit - 1;
            testBattle.ChangeGradeLimit(_gradeLimit);
        }

        /// <summary>
        /// The names of these members are the keys used in configDatas and in the saved file.
        /// </summary>
        public enum ConfigType
        {
            STAGE,
            WAVE_TIME_1,
            WAVE_TIME_2,
            WAVE_TIME_3,
            LEVEL_LIMIT,
            GRADE_LIMIT,
        }

    }
}
