/*
 * Static helpers that treat a list of radio buttons as one group, addressed by each button's
 * position in the list rather than by tab or screen order. They read the checked position, check a
 * button by position, or enable or disable every button at once. A null list throws in all three.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Seal.Scoal
{
    public class SsRadioGroup
    {
        /// <summary>
        /// Returns the index of the checked radiobutton
        /// returns -1 if no button is checked
        /// </summary>
        /// <param name="radioButtons">List of radiobuttons</param>
        public static int RadioGroupValue(List<RadioButton> radioButtons)
        {
            // Returns the first checked button, so if several are checked (for example, in
            // different containers) the lowest index wins.
            for (int i = 0; i < radioButtons.Count; i++)
                if (radioButtons[i].Checked)
                    return i;

            return -1;
        }

        /// <summary>
        /// Sets the given radiobutton or uncheck all buttons if the value is out of bounds
        /// </summary>
        /// <param name="radioButtons">List of radiobuttons</param>
        /// <param name="value">Index of the radiobutton to set. Uncheck all buttons if out of bounds</param>
        public static void SetRadioGroup(List<RadioButton> radioButtons, int value)
        {
            // With three buttons, a value of 3 or -1 unchecks all of them. A valid index only sets
            // that button, and unchecking the others depends on radio-button auto-check within
            // their shared container.
            if (value < 0 || radioButtons.Count <= value)
            {
                foreach (RadioButton rb in radioButtons)
                    rb.Checked = false;
            }
            else
                radioButtons[value].Checked = true;
        }

        /// <summary>
        /// Set the enabled state on every radiobutton in the group
        /// </summary>
        /// <param name="radioButtons">List of radiobuttons</param>
        /// <param name="value">Show buttons as Enabled (true) or Disabled (false)</param>
        public static void SetRadioGroupEnabled(List<RadioButton> radioButtons, bool value)
        {
            // An empty list leaves nothing to change.
            if (0 < radioButtons.Count)
            {
                foreach (RadioButton rb in radioButtons)
                    rb.Enabled = value;
            }
        }
    }
}
