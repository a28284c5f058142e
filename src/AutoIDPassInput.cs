/*
 * Prefills the login form on start. It finds the email field, the password field and the
 * keep-login toggle by their full scene paths. It then copies the first saved account marked
 * selected into the two fields and switches the toggle on.
 */
using System.Linq;
using UnityEngine;
using TorraRex;
using UnityEngine.UI;

public class AutoIDPassInput : MonoBehaviour
{
    void Start()
    {
        var idInput = GameObject.Find("ALLCanvas/LoginCanvas/Login/loginCenter/island1/Panel/LoginCenter_is1_Email").GetComponent<InputField>();
        var passInput = GameObject.Find("ALLCanvas/LoginCanvas/Login/loginCenter/island1/Panel/LoginCenter_is1_Password").GetComponent<InputField>();
        var saveToggle = GameObject.Find("ALLCanvas/LoginCanvas/Login/loginCenter/island2/Panel/LoginCenter_is2_loginHold").GetComponent<Toggle>();


        var selectedAccounts = AccountController.GetAccountList().Where(y => y.selected == true).ToList<SWAccount>();
        
        // If several accounts are selected, only the first is used. If none is, both fields keep
        // whatever they held.
        if (selectedAccounts.Count != 0)
        {
            idInput.text = selectedAccounts[0].id;
            // The Password content type makes the field show the stored password masked.
            passInput.contentType = InputField.ContentType.Password;
            passInput.text = selectedAccounts[0].password;
        }

        saveToggle.isOn = true;

    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
