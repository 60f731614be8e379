/*
 * Plays a hover clip and a click clip through two separate audio sources, through two public
 * methods that UI button events can call.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonNoises : MonoBehaviour
{
    [SerializeField]
    AudioSource buttonClickSound;
    [SerializeField]
    AudioSource buttonHoverSound;
    [SerializeField]
    Button button1;
    [SerializeField]
    Button button2;
    [SerializeField]
    Button button3;
    [SerializeField]
    AudioClip hover;
    [SerializeField]
    AudioClip click;

    public void ButtonHover()
    {

        // PlayOneShot lets quick repeated hovers overlap instead of cutting each other off.
        buttonHoverSound.PlayOneShot(hover);
    }


    public void ButtonClick()
    {

        buttonClickSound.PlayOneShot(click);
    }
}
