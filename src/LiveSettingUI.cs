/*
 * Drives the attack-joystick settings panel. Start seeds default preferences, loads the stored
 * values into the sliders and toggles, and applies them to the ETC joysticks and buttons. Each
 * change handler then applies its control's new value and writes it back to PlayerPrefs, so the
 * next Start restores it. The language dropdown switches localization and tells this object's
 * hierarchy to refresh its texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class LiveSettingUI : MonoBehaviour {
    public GameObject settingUI;

    //攻击遥感活动区域大小滑动条
    public Slider attackJoystickAreaSlider;

    //攻击遥感偏 设置
    public Slider attackJoystickRotationSlider;

    //Left攻击开关
    public Toggle attackLeftBtn;
    public ETCButton btnLeft;

    //右攻击开关
    public Toggle attackRightBtn;
    public ETCButton btnRight;

    //游戏语言下拉列表
    public Dropdown languageDropdown;

    void Start() {
        // This must run before the reads below, because PlayerPrefs.GetFloat returns 0 for a
        // missing key and the sliders would otherwise start at 0.
        IsInitValue();

        attackJoystickAreaSlider.value = PlayerPrefs.GetFloat("AttackJoystickArea");
        attackJoystickRotationSlider.value = PlayerPrefs.GetFloat("JoystickRotation");

        // Joystick values are pushed only when the right button is assigned. The area slider sets
        // both dead-zone axes of AttackJoystick2, and the rotation slider sets tmSpeed on both
        // attack joysticks.
        if (btnRight) {
            ETCInput.GetControlJoystick("AttackJoystick2").axisX.deadValue = attackJoystickAreaSlider.value;
            ETCInput.GetControlJoystick("AttackJoystick2").axisY.deadValue = attackJoystickAreaSlider.value;

            ETCInput.GetControlJoystick("AttackJoystick2").tmSpeed = attackJoystickRotationSlider.value;
            ETCInput.GetControlJoystick("AttackJoystick").tmSpeed = attackJoystickRotationSlider.value;
        }


        // A missing key reads as 0, so both attack buttons start hidden until the player turns
        // them on.
        if (PlayerPrefs.GetInt("AttackBtnLeft") == 1)//初始左边按钮为开
        {
            attackLeftBtn.isOn = true;
            if (btnLeft) {
                btnLeft.visible = true;
            }

        }
        else {
            attackLeftBtn.isOn = false;
            if (btnLeft) {
                btnLeft.visible = false;
            }

        }

        if (PlayerPrefs.GetInt("AttackBtnRight") == 1)//初始右边按钮为开
        {

            attackRightBtn.isOn = true;
            if (btnRight) {
                btnRight.visible = true;
            }

        }
        else {
            attackRightBtn.isOn = false;
            if (btnRight) {
                btnRight.visible = false;
            }

        }



    }
    void IsInitValue() {
        // A stored area of exactly 0 counts as a first run and resets both values to 0.45 for area
        // and 7 for rotation.
        if (PlayerPrefs.GetFloat("AttackJoystickArea") == 0) {
            PlayerPrefs.SetFloat("AttackJoystickArea", 0.45f);
            PlayerPrefs.SetFloat("JoystickRotation", 7);
        }

    }


    void Update() {

    }

    //攻击遥感区域外改变
    public void AreaSliderOnChange() {
        // These two handlers check btnLeft rather than btnRight. When btnLeft is unassigned, they
        // neither apply nor save the slider value.
        if (!btnLeft)
            return;
        ETCInput.GetControlJoystick("AttackJoystick2").axisX.deadValue = attackJoystickAreaSlider.value;
        ETCInput.GetControlJoystick("AttackJoystick2").axisY.deadValue = attackJoystickAreaSlider.value;
        PlayerPrefs.SetFloat("AttackJoystickArea", attackJoystickAreaSlider.value);
    }

    public void RotationSliderOnChange() {
        if (!btnLeft)
            return;
        ETCInput.GetControlJoystick("AttackJoystick2").tmSpeed = attackJoystickRotationSlider.value;
        ETCInput.GetControlJoystick("AttackJoystick").tmSpeed = attackJoystickRotationSlider.value;
        PlayerPrefs.SetFloat("JoystickRotation", attackJoystickRotationSlider.value);
    }

    //Left攻击改变
    public void AttackLeftToggleOnChange() {
        if (attackLeftBtn.isOn) {
            if (btnLeft) {
                btnLeft.visible = true;
            }

            // Stores 1 or 0, the values Start compares against on the next launch.
            PlayerPrefs.SetInt("AttackBtnLeft", 1);
        }
        else {

            if (btnLeft) {
                btnLeft.visible = false;
            }

            PlayerPrefs.SetInt("AttackBtnLeft", 0);

        }


    }


    //右攻击改变
    public void AttackRightToggleOnChange() {
        if (attackRightBtn.isOn) {
            if (btnRight) {
                btnRight.visible = true;
            }

            PlayerPrefs.SetInt("AttackBtnRight", 1);
        }
        else {

            if (btnRight) {
                btnRight.visible = false;
            }

            PlayerPrefs.SetInt("AttackBtnRight", 0);

        }


    }

    /// <summary>
    /// 切换
    /// </summary>
    public void SetShowHide() {
        // activeInHierarchy is also false when a parent is inactive; in that case this turns the
        // panel's own flag on.
        if (settingUI.activeInHierarchy) {
            settingUI.SetActive(false);
        }
        else {
            settingUI.SetActive(true);
        }

    }


    public void LanguageDropChange() {
        // Index 0 selects Chinese and index 1 selects English; any other index changes nothing.
        if (languageDropdown.value == 0) {
            LTLocalization.ManualSetLanguage(SystemLanguage.Chinese);
            // BroadcastMessage reaches only this GameObject and its children.
            BroadcastMessage("TextLocalizationChange");
        }
        else if (languageDropdown.value == 1) {
            LTLocalization.ManualSetLanguage(SystemLanguage.English);
            BroadcastMessage("TextLocalizationChange");
        }

    }






}
