/*
 * Switches control hints between keyboard and joystick images, checking once at start and then
 * every 3 seconds. A joystick counts as present only when the name list is non-empty and its first
 * entry is not an empty string, since Unity can keep an empty name for an unplugged device.
 * Otherwise the keyboard images are shown.
 */
using UnityEngine;

public class JoystickChecker : MonoBehaviour
{
    public GameObject[] keyboardImages;
    public GameObject[] joystickImages;
    private float timer;

    // Start is called before the first frame update
    void Start()
    {
        timer = 3.0f;
        CheckJoysticks();
    }

    // Update is called once per frame
    void Update()
    {
        timer -= Time.deltaTime;
        if(timer <= 0)
        {
            // The timer is reset rather than having 3 added, so one long frame cannot cause
            // back-to-back checks.
            timer = 3.0f;
            CheckJoysticks();
        }
    }

    void CheckJoysticks()
    {
        // This block only writes the count and each name to the console.
        if (Input.GetJoystickNames().Length > 0)
        {
            Debug.Log("joystick detected!");
            Debug.Log("number of joysticks connected: " + Input.GetJoystickNames().Length);
            for (int i = 0; i < Input.GetJoystickNames().Length; i++)
            {
                Debug.Log("joystick name: " + Input.GetJoystickNames()[i]);
            }
        }
        if (Input.GetJoystickNames().Length > 0 && Input.GetJoystickNames()[0] != "")
        {
            for (int i = 0; i < keyboardImages.Length; i++)
            {
                keyboardImages[i].SetActive(false);
            }
            for (int i = 0; i < joystickImages.Length; i++)
            {
                joystickImages[i].SetActive(true);
            }
        } else if(Input.GetJoystickNames().Length <= 0 || Input.GetJoystickNames()[0] == "")
        {
            for (int i = 0; i < keyboardImages.Length; i++)
            {
                keyboardImages[i].SetActive(true);
            }
            for (int i = 0; i < joystickImages.Length; i++)
            {
                joystickImages[i].SetActive(false);
            }
        }
    }
}
