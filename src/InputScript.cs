/*
 * Turns held keys or joystick buttons into an "a:c" spell string, where each side is one digit
 * from 0 to 3 or empty. Until two joystick numbers are found, it reads WASD for the left side and
 * the arrow keys for the right. Meanwhile, each call looks for a "JoystickN" name in the first
 * held key. After detection, it reads buttons 0 to 3 of the lower-numbered and then the
 * higher-numbered joystick.
 */
using System;
using UnityEngine;

public class InputScript {
    private bool joystickNumbersDetected = false;

    private readonly int MAX_JOYSTICKS = 8;

    private readonly int MAX_BUTTONS = 4;

    private int firstJoystickNumber = -1;

    private int secondJoystickNumber = -1;

    /// <summary>
    /// The array position is the digit produced: D, S, W, A give 0 to 3, as do right, down, up and
    /// left.
    /// </summary>
    private string[] altDirs = { "D", "S", "W", "A" };

    private string[] altCols = {"RightArrow", "DownArrow", "UpArrow", "LeftArrow" };

    /// <summary>
    /// Sees only one key name per call, so the two joysticks have to be caught on separate calls.
    /// </summary>
    private void detectJoyStickNumbers() {
        string joystickInput = detectPressedKeyOrButton ();
        for(int i= 1; i <= MAX_JOYSTICKS; ++i) {
            // The name is found at any position. Numbers already taken by the first slot are
            // excluded from the second.
            if(firstJoystickNumber < 0 && joystickInput.IndexOf("Joystick" + i) > -1) {
                firstJoystickNumber = i;
            } else if(secondJoystickNumber < 0 && firstJoystickNumber != i && joystickInput.IndexOf("Joystick" + i) > -1) {
                if(i < firstJoystickNumber) { // swap because order is always going to be low to high
                    secondJoystickNumber = firstJoystickNumber;
                    firstJoystickNumber = i;
                } else {
                    secondJoystickNumber = i;
                }
            }
        }
        // Both numbers must be found; after that, generateSpell stops scanning keys.
        if(firstJoystickNumber > 0 && secondJoystickNumber > 0) {
            joystickNumbersDetected = true;
        }
    }

    // The name of the key or joystick button held now, or an empty string when none is held.
    private string detectPressedKeyOrButton() {
        // The scan runs through every KeyCode value in order, and the first held one wins.
        foreach(KeyCode key in Enum.GetValues(typeof(KeyCode))) {
            if(Input.GetKey(key)) {
                return key.ToString();
            }
        }
        return string.Empty;
    }

    public string generateSpell() {

        if (!joystickNumbersDetected) {
            detectJoyStickNumbers ();
            // Input still works from the keyboard during detection: 0 selects WASD, and any other
            // number selects the arrow keys.
            return getJoystickInput (0, true) + ":" + getJoystickInput (1, true);
        }

        return getJoystickInput (firstJoystickNumber) + ":" + getJoystickInput (secondJoystickNumber);
    }

    private string getJoystickInput(int joystickNumber, bool keyBoard = false) {
        string val = string.Empty;
        // The lowest held index wins, and the loop stops there. Holding W and A gives "2".
        for(int i = 0; i < MAX_BUTTONS; ++i) {
            string button = getButton(joystickNumber, i, keyBoard);
            if(button != string.Empty) {
                val += button;
                break;
            }
        }
        return val;
    }

    private string getKeyboardInput(int joystickNumber) {
        string val = string.Empty;
        for(int i = 0; i < MAX_BUTTONS; ++i) {
            string button = getButton(joystickNumber, i, true);
            if(button != string.Empty) {
                val += button;
                break;
            }
        }
        return val;
    }

    private string getButton(int joystickNumber, int buttonNumber, bool keyBoard =false) {
        string[] altBtns;

        if (keyBoard && joystickNumber == 0) {
            altBtns = altDirs;
        } else {
            altBtns = altCols;
        }
        string val = string.Empty;

        if (!keyBoard) {
            // Builds a KeyCode name such as "Joystick2Button3" and parses it on each call.
            val = (Input.GetKey((KeyCode)Enum.Parse(typeof(KeyCode), "Joystick" + joystickNumber + "Button" + buttonNumber)) ? string.Empty + buttonNumber : string.Empty);
            } else {
            val += Input.GetKey ((KeyCode)Enum.Parse (typeof(KeyCode), altBtns [buttonNumber])) ? string.Empty + buttonNumber : string.Empty;
        }

        return val;
    }
}
