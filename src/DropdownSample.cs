/*
 * Writes both dropdowns' selected indices to the label when the button handler runs, or an error
 * message if the placeholder dropdown's value is below zero.
 */
using TMPro;
using UnityEngine;

public class DropdownSample : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private TMP_Dropdown dropdownWithoutPlaceholder;
    [SerializeField] private TMP_Dropdown dropdownWithPlaceholder;

    public void OnButtonClick()
    {
        text.text = dropdownWithPlaceholder.value > -1 ? "Selected values:\n" + dropdownWithoutPlaceholder.value + " - " + dropdownWithPlaceholder.value : "Error: Please make a selection";
    }
}
