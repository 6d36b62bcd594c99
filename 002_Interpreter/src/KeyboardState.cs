/*
 * Tracks which characters are held down; OnPressed and OnReleased report whether the set changed,
 * so a repeated press returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal class KeyboardState {
    HashSet<char> pressedKeys;
    internal KeyboardState() {
        pressedKeys = new HashSet<char>();
    }

    internal bool IsPressed(char c) {
        return pressedKeys.Contains(c);
    }

    internal bool OnPressed(char c) {
        return pressedKeys.Add(c);
    }

    internal bool OnReleased(char c) {
        return pressedKeys.Remove(c);
    }
}
