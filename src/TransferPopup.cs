/*
 * Runs a Unity popup with two tabs: one moves an account onto this device using an ID and
 * password, the other registers or changes the ID and password of the current account. Start
 * fetches the account's transfer status and fills the register ID field if it is already
 * registered. Registering checks inputs locally and asks for confirmation, then either updates
 * only the password (same ID as fetched) or has the server check the ID before registering it.
 * Fields such as private_code, is_registered and the is_valid_* flags are written by the
 * coroutines and read by later steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class TransferPopup : MonoBehaviour {

    [SerializeField]
    GameObject transfer_input_id;

    [SerializeField]
    GameObject transfer_input_password;

    [SerializeField]
    GameObject register_input_id;

    [SerializeField]
    GameObject register_input_password;

    [SerializeField]
    GameObject register_input_password_confirm;

    [SerializeField]
    GameObject transfer;

    [SerializeField]
    GameObject register;

    [SerializeField]
    GameObject tab_transfer;

    [SerializeField]
    GameObject tab_register;

    [SerializeField]
    UIScrollView scroll_view;

    //チェックボックスの名前
    private const string BUTTON_BOX_NAME = "btn_box";
    private const string BUTTON_CHECK_NAME = "btn_check";

    //特殊文字検出パターン
    private const string PATTERN_SPECIAL = @"[\\ \　\^\$\*\|\(\)\[\]\{\}\+\,:;\&\#\'\""]";

    private const string PASSWORD_CANNNOT_BE_ENTERED = "Password cannot be entered.";

    private readonly Color DEFAULT_TEXT_COLOR = new Color(14f/255f, 20f/255f, 58f/255f, 1f);

    [SerializeField]
    UISprite check_box_newsletter;

    [SerializeField]
    UISprite check_box_transfer;

    private string private_code;
    private string mail_address;
    private int mag_reg_flag;
    private int transfer_check_flag = 1;
    private string input_password_label;
    private string input_confirm_label;

    private bool is_registered;
    private bool is_valid_private_code;
    private bool is_valid_password;
    private bool is_valid_mail_address;
    /// <summary>
    /// Sets up the two ID fields so only letters and digits, at most 24 of them, can be typed. It
    /// hides both checkboxes and the privacy message, and moves the register button and caution
    /// text up into the space they leave.
    /// </summary>
    void Awake()
    {
        register_input_id.transform.Find("Label").GetComponent<UIInput>().validation = UIInput.Validation.Alphanumeric;
        register_input_id.transform.Find("Label").GetComponent<UIInput>().keyboardType = UIInput.KeyboardType.Default;
        register_input_id.transform.Find("Label").GetComponent<UIInput>().characterLimit = 24;
        transfer_input_id.transform.Find("Label").GetComponent<UIInput>().validation = UIInput.Validation.Alphanumeric;
        transfer_input_id.transform.Find("Label").GetComponent<UIInput>().keyboardType = UIInput.KeyboardType.Default;
        transfer_input_id.transform.Find("Label").GetComponent<UIInput>().characterLimit = 24;
        check_box_newsletter.gameObject.SetActive(false);
        check_box_transfer.gameObject.SetActive(false);
        register.transform.Find("TransferInfo/Message_privacy_policy").gameObject.SetActive(false);
        register.transform.Find("TransferInfo/Button_register").localPosition = new Vector3(0, -216, 0);
        register.transform.Find("Caution").localPosition = new Vector3(0, -250, 0);
    }

    /// <summary>
    /// The status request runs as a coroutine, so the caution text is set at once and the ID field
    /// is filled later, when the response arrives.
    /// </summary>
    void Start()
    {
        StartCoroutine(checkUserTransferStatus());
        register.transform.Find("Caution/Message").GetComponent<UILabel>().text = Message.TransferRegisterCausion;
    }

    // Update is called once per frame
    void Update()
    {
        // Redraws both checkbox sprites from the two int flags on every frame, so the toggle
        // handlers only need to flip the flags.
        switchCheckBox();
    }

    /// <summary>
    /// Fills the register ID field with the server's code only after checkUserTransferStatus has
    /// set is_registered; called before that, it does nothing.
    /// </summary>
    public void showRegistered() {

        if( is_registered )
        {
            register_input_id.transform.Find("Label").gameObject.GetComponent<UIInput>().value = private_code;
        }
    }

    // 閉じるボタン
    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }

    //切り替えボタン
    public void OnChangeButton() {
        if (transfer.activeSelf) {
            transfer.SetActive(false);
            tab_transfer.SetActive(false);
            register.SetActive(true);
            tab_register.SetActive(true);
        } else if (register.activeSelf) {
            register.SetActive(false);
            tab_register.SetActive(false);
            transfer.SetActive(true);
            tab_transfer.SetActive(true);
        }
        scroll_view.ResetPosition();
    }

    // パスワード検証
    private bool isValidPassword(string password)
    {
        // Accepts 6 to 24 ASCII letters or digits: "abc12" fails on length (5), and "abc_123"
        // fails the pattern because of the underscore.
        if(24 < password.Length){
            return false;
        }

        if(password.Length < 6){
            return false;
        }

        if (!System.Text.RegularExpressions.Regex.Match(password, "^[a-zA-Z0-9]+$").Success){
            return false;
        }
        
        return true;
    }

    // メール検証
    public bool checkMail(string mail){

        if(mail.Length == 0){
            return false;
        }

        // String length equals the UTF-8 byte count only when every character is single-byte: "aé"
        // has length 2 but 3 bytes, so it is rejected.
        if(mail.Length != System.Text.Encoding.GetEncoding("UTF-8").GetByteCount(mail)){
            return false;
        }

        // Rejects any address containing a backslash, an ASCII or full-width space, or one of the
        // listed punctuation characters.
        if(System.Text.RegularExpressions.Regex.IsMatch(mail, PATTERN_SPECIAL, RegexOptions.None)){
            return false;
        }

        return true;
    }

    public IEnumerator checkUserTransferStatus()
    {
        string responseData = string.Empty;
        // The response comes back through the callback. The request enumerator is stepped once per
        // frame here, and whatever it yields is discarded rather than waited on.
        IEnumerator process = CommonWebRequest.Api("/api/get_user_transfer_status_api.php", null, (response) =>
        {
            responseData = response;
        });
        while (process.MoveNext())
        {
            yield return null;
        }

        // An empty or missing response ends the coroutine quietly, leaving the fields and the ID
        // field as they were.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        IDictionary<string, object> jsonData = SolteDor.MiniJson.Deserialize(responseData) as IDictionary<string, object>;

        // Each field is overwritten only if its key is present. "is_registered" must be a JSON
        // boolean for the cast to work, and Convert.ToInt32 takes any numeric type the parser
        // returns.
        private_code = jsonData.ContainsKey("private_code") ? jsonData["private_code"] as string : private_code;
        is_registered = jsonData.ContainsKey("is_registered") ? (bool)jsonData["is_registered"] : is_registered;
        mail_address = jsonData.ContainsKey("mail_address") ? jsonData["mail_address"] as string : mail_address;
        mag_reg_flag = jsonData.ContainsKey("mag_reg_flag") ? Convert.ToInt32(jsonData["mag_reg_flag"]) : mag_reg_flag;

        showRegistered();

        yield return null;
    }

    public void OnSubmitButton()
    {
        StartCoroutine(
            LogCallDao.DoLogCallPostAPI(
                string.Format(Message.TapTransfer, "Submit"),
                LogCallDao.LOG_TYPE.TAPLOG, 1f
            )
        );

        // Reads the inputs from the "Label" child of each field object. The same lookup appears in
        // the other handlers.
        GameObject privateCodeCollider = transfer_input_id.transform.Find("Label").gameObject;
        UIInput input_id = privateCodeCollider.GetComponent<UIInput>();
        GameObject passwordCollider = transfer_input_password.transform.Find("Label").gameObject;
        UIInput input_password = passwordCollider.GetComponent<UIInput>();

        // The Yes callback reads input_id.value and input_password.value when it is tapped, not
        // when Submit was pressed. Any edit made while the dialog is open is therefore what gets
        // sent.
        if (input_id.value != null && input_id.value != "" && input_password.value != null && input_password.value != "")
        {
            string message = string.Format(Message.TransferConfirmMessage, input_id.value);
            MessagePopup.Format format = new MessagePopup.Format();
            format.SetButton(
                Message.Yes, () => {
                    CommonPopupManager.ClosePopup();
                    // The mail argument is always empty from this popup.
                    callTransferAPI(input_id.value, input_password.value, "");
                 }, Message.No, () => {
                     CommonPopupManager.ClosePopup();
                 });
            CommonPopupManager.ShowSmallPopupMessage(message, null, 20, format);
        }
        else
        {
            CommonPopupManager.ShowSmallPopupMessage(Message.TransferInfoNotInputMessage, () => { }, 20);
        }
    }

    private void callTransferAPI(string privateCode, string password, string mail){
        StartCoroutine(
            SolteDor.VCTransferUtility.StartTransfer(privateCode, password, mail, (status, response, errorstatus) => {
                if (status)
                {
                    CommonPopupManager.ShowSmallPopupMessage(Message.TransferCompleteMessage,
                        () => {
                            KeyChainHelper.SaveDlapUid();
                            ShortCutStoryHelper.RemoveStory();

                            // DMLバージョンアップに伴いPersistentディレクトリのDataフォルダーも移動するので削除.
                            FileUtility.DeleteDirectory(SolteDor.VCPlugin.GetPersistentDataPath() + "/Data");
                            StartCoroutine(CommonSceneManager.LoadScene(SceneName.TopScene));
                            }, 20);
                }
                else
                {
                    int userDeleteFlag = 0;

                    // A response that is not a JSON object deserializes to null and is replaced by
                    // an empty dictionary, so userDeleteFlag stays 0 and the generic failure
                    // message is shown.
                    var responceObj = SolteDor.MiniJson.Deserialize(response) as Dictionary<string, object>;
                    try
                    {
                        foreach (var pair in responceObj ?? new Dictionary<string, object>())
                        {
                            if (pair.Key == "user_delete_flag")
                            {
                                userDeleteFlag = Convert.ToInt32(pair.Value);
                            }
                        }
                    }
                    catch (KeyNotFoundException ex)
                    {
                        Debug.LogError("データ取得失敗（インターフェースが異なる）");
                        Debug.LogError(ex.StackTrace);
                    }

                    // A flag of 1 sends the user to the restore scene instead of showing an error.
                    // The code and password are placed in session data first so that scene can
                    // repeat the transfer.
                    if (userDeleteFlag == 1)
                    {
                        CommonPopupManager.ClosePopup();
                        SessionData.Set(SessionDataKey.PRIVATE_CODE, privateCode);
                        SessionData.Set(SessionDataKey.PASSWORD, password);
                        SessionData.Set(SessionDataKey.RESTORE_TYPE, (int)RestoreManager.RestoreType.Transfer);
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.UserRestoreScene));
                    }
                    else
                    {
                        CommonPopupManager.ShowSmallPopupMessage(Message.TransferFailedMessage, () => { }, 20);
                    }
                }
            })
        );
    }

    public void OnRegisterButton()
    {
        StartCoroutine(
            LogCallDao.DoLogCallPostAPI(
                string.Format(Message.TapTransfer, "Register"),
                LogCallDao.LOG_TYPE.TAPLOG, 1f
            )
        );

        GameObject privateCodeCollider = register_input_id.transform.Find("Label").gameObject;
        UIInput input_id = privateCodeCollider.GetComponent<UIInput>();
        GameObject passwordCollider = register_input_password.transform.Find("Label").gameObject;
        UIInput input_password = passwordCollider.GetComponent<UIInput>();
        GameObject passwordConfirmCollider = register_input_password_confirm.transform.Find("Label").gameObject;
        UIInput input_password_confirm = passwordConfirmCollider.GetComponent<UIInput>();

        bool canRegistData = false;

        // The ID goes through isValidPassword as well, so both the ID and the password must be 6
        // to 24 letters or digits, and the two password fields must match. For example, ID
        // "player01" with "pass99" in both fields passes; "pass99"/"pass98" fails.
        if (input_id.value != "" && input_id.value != "" && input_password.value != "" && input_password_confirm.value != ""
            && input_password.value == input_password_confirm.value && isValidPassword(input_id.value) && isValidPassword(input_password.value))
        {
            canRegistData = true;
        }

        if (canRegistData)
        {
            string message = string.Format(Message.RegisterConfirmMessage, input_id.value, input_password.value);
            MessagePopup.Format format = new MessagePopup.Format();
            format.SetButton(
                Message.Yes, () => {
                    CommonPopupManager.ClosePopup();
                    // As with Submit, the values are read when Yes is tapped, and the mail address
                    // is passed empty.
                    StartCoroutine(registTransferInfo(input_id.value, input_password.value, ""));
                }, Message.No, () => {
                    CommonPopupManager.ClosePopup();
                });
            CommonPopupManager.ShowSmallPopupMessage(message, null, 20, format);
        }
        else
        {
            CommonPopupManager.ShowSmallPopupMessage(Message.TransferInfoErrorMessage, () => { }, 20);
        }
    }

    public IEnumerator registTransferInfo(string privateCode, string password, string mailAddress)
    {
        // Besides the inputs, the request carries the current newsletter and auto-assign checkbox
        // flags.
        Dictionary<string, object> sendParam = new Dictionary<string, object>();
        sendParam.Add("private_code", privateCode);
        sendParam.Add("password", password);
        sendParam.Add("mail_address", mailAddress);
        sendParam.Add("mag_reg_flag", mag_reg_flag);
        sendParam.Add("transfer_check_flag", transfer_check_flag);

        // If the ID matches the code fetched at Start, or the last one registered here, only the
        // password is sent. The ID check and the registration request are skipped.
        if (private_code == privateCode){
            yield return StartCoroutine(registPassword(password, privateCode));
            yield break;
        }

        // The ID check only sets the is_valid_* fields. Its result is read from
        // is_valid_private_code right after it finishes.
        yield return StartCoroutine(checkUserTransferInfo(privateCode, password, ""));

        // If the check got an empty response, the flag keeps its previous value, which is false
        // until a check succeeds. In that case the duplicate-ID message is shown.
        if(!is_valid_private_code){
            CommonPopupManager.ShowSmallPopupMessage(Message.TransferIdDuplicateMessage, () => { }, 20);
            yield break;
        }

        string responseData = string.Empty;
        IEnumerator process = CommonWebRequest.Api("/api/user_transfer_info_register_api.php", sendParam, (response) =>
        {
            responseData = response;
        });
        while (process.MoveNext())
        {
            yield return null;
        }

        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        // Updating local state makes a later register with the same ID go through the
        // password-only path.
        private_code = privateCode;
        mail_address = mailAddress;
        is_registered = true;

        CommonPopupManager.ShowSmallPopupMessage(string.Format(Message.RegisterTransferIdCompleteMessage,privateCode,password), () => { }, 20);
        yield return null;
    }

    /// <summary>
    /// Each validity flag is updated only if the response has its key, and its value must be a JSON
    /// boolean. Otherwise the flag keeps its earlier value.
    /// </summary>
    public IEnumerator checkUserTransferInfo(string privateCode, string password, string mailAddress)
    {
        Dictionary<string, object> sendParam = new Dictionary<string, object>();
        sendParam.Add("private_code", privateCode);
        sendParam.Add("password", password);
        sendParam.Add("mail_address", mailAddress);

        string responseData = string.Empty;
        IEnumerator process = CommonWebRequest.Api("/api/check_user_transfer_info_api.php", sendParam, (response) =>
        {
            responseData = response;
        });
        while (process.MoveNext())
        {
            yield return null;
        }

        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        IDictionary<string, object> jsonData = SolteDor.MiniJson.Deserialize(responseData) as IDictionary<string, object>;

        is_valid_private_code = jsonData.ContainsKey("is_valid_private_code") ? (bool)jsonData["is_valid_private_code"] : is_valid_private_code;
        is_valid_password = jsonData.ContainsKey("is_valid_password") ? (bool)jsonData["is_valid_password"] : is_valid_password;
        is_valid_mail_address = jsonData.ContainsKey("is_valid_mail_address") ? (bool)jsonData["is_valid_mail_address"] : is_valid_mail_address;

        yield return null;
    }

    /// <summary>
    /// Sends only the new password and the ID. It shows the completion message only when the
    /// response is non-empty; otherwise it ends without any message.
    /// </summary>
    public IEnumerator registPassword(string password, string privateCode)
    {
        Dictionary<string, object> sendParam = new Dictionary<string, object>();
        sendParam.Add("password", password);
        sendParam.Add("private_code", privateCode);

        string responseData = string.Empty;
        IEnumerator process = CommonWebRequest.Api("/api/user_transfer_password_register_api.php", sendParam, (response) =>
        {
            responseData = response;
        });
        while (process.MoveNext())
        {
            yield return null;
        }

        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        CommonPopupManager.ShowSmallPopupMessage(string.Format(Message.RegisterPasswordCompleteMessage,privateCode,password), () => { }, 20);
        yield return null;
    }

    /// <summary>
    /// Any nonzero value counts as checked, so a server value such as 2 turns off on the first tap.
    /// </summary>
    public void OnCheckMagReg(){
        if(mag_reg_flag != 0){
            mag_reg_flag = 0;
            return;
        }
        mag_reg_flag = 1;
    }

    /// <summary>
    /// transfer_check_flag starts at 1, so the first call takes the disabling branch and saves the
    /// label text before overwriting it. The restoring branch then has text to put back.
    /// </summary>
    public void OnCheckTransfer(){
        GameObject passwordCollider = register_input_password.transform.Find("Label").gameObject;
        GameObject passwordConfirmCollider = register_input_password_confirm.transform.Find("Label").gameObject;

        if (transfer_check_flag != 0)
        {
            //トランスファーコードもパスワードもメールも自動割り振りにする
            transfer_check_flag = 0;
            input_password_label = passwordCollider.GetComponent<UILabel>().text;
            passwordCollider.GetComponent<UILabel>().text = PASSWORD_CANNNOT_BE_ENTERED;
            passwordCollider.GetComponent<UILabel>().color = Color.gray;
            // Disabling both the UIInput and the BoxCollider stops the field from taking focus or
            // taps while it shows the placeholder.
            passwordCollider.GetComponent<UIInput>().enabled = false;
            passwordCollider.GetComponent<BoxCollider>().enabled = false;

            input_confirm_label = passwordConfirmCollider.GetComponent<UILabel>().text;
            passwordConfirmCollider.GetComponent<UILabel>().text = PASSWORD_CANNNOT_BE_ENTERED;
            passwordConfirmCollider.GetComponent<UILabel>().color = Color.gray;
            passwordConfirmCollider.GetComponent<UIInput>().enabled = false;
            passwordConfirmCollider.GetComponent<BoxCollider>().enabled = false;
        }
        else
        {
            //トランスファーコードもパスワードもメールも自分で作る
            transfer_check_flag = 1;
            passwordCollider.GetComponent<UILabel>().text = input_password_label;
            passwordCollider.GetComponent<UILabel>().color = DEFAULT_TEXT_COLOR;
            passwordCollider.GetComponent<UIInput>().enabled = true;
            passwordCollider.GetComponent<BoxCollider>().enabled = true;

            passwordConfirmCollider.GetComponent<UILabel>().text = input_confirm_label;
            passwordConfirmCollider.GetComponent<UILabel>().color = DEFAULT_TEXT_COLOR;
            passwordConfirmCollider.GetComponent<UIInput>().enabled = true;
            passwordConfirmCollider.GetComponent<BoxCollider>().enabled = true;

        }
    }

    /// <summary>
    /// Shows the check sprite for any nonzero flag and the empty box sprite for zero.
    /// </summary>
    private void switchCheckBox(){
        if(mag_reg_flag != 0){
            check_box_newsletter.spriteName = BUTTON_CHECK_NAME;
        }else{
            check_box_newsletter.spriteName = BUTTON_BOX_NAME;
        }

        if(transfer_check_flag != 0){
            check_box_transfer.spriteName = BUTTON_CHECK_NAME;
        }else{
            check_box_transfer.spriteName = BUTTON_BOX_NAME;
        }
    }
}
