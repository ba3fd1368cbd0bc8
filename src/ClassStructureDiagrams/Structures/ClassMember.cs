/*
 * Handles one member row in a class panel. SetDetails binds the row to a ClassMemberModel, sets
 * the toggle and fills the visibility dropdown. The toggle and the dropdown then write their
 * changes straight back into that model. Row colours and font style show whether the member is
 * selected and whether the view is read-only.
 */
using System.Collections.Generic;
using System.Linq;
using ClassStructureDiagrams.Structures.DataModel;
using Shared;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ClassStructureDiagrams.Structures
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class ClassMember : MonoBehaviour
    {
        public GameObject MemberElement;
        public Text NameText;
        public Toggle SelectedToggle;
        public Dropdown VisibilityDropdown;

        /// <summary>
        /// Null until SetDetails runs, and the handlers return early while it is unset.
        /// </summary>
        private ClassMemberModel _memberModel;
        private bool IsReadonly { get; set; }

        public void SetDetails(ClassMemberModel member, List<string> allowedVisibilities, bool isReadonly)
        {
            _memberModel = member;
            IsReadonly = isReadonly;
            NameText.text = member.Name;

            // isOn is set before the listener is added, so setting the starting value does not
            // call back into ToggleSelected.
            SelectedToggle.isOn = member.IsSelected;
            SelectedToggle.onValueChanged.AddListener(ToggleSelected);

            VisibilityDropdown.ClearOptions();
            VisibilityDropdown.AddOptions(allowedVisibilities);
            var options = VisibilityDropdown.options;
            var memberVisibility = member.MemberVisibility.ToString();
            // Picks the option whose text matches the model's visibility name. The options are
            // visibility names too, so they line up.
            for (var i = 0; i < options.Count; i++)
            {
                var option = options[i];
                if (option.text == memberVisibility)
                {
                    VisibilityDropdown.value = i;
                    break;
                }
            }

            // For example, if a problem allows only Public, the dropdown is hidden and the name
            // moves to the dropdown's x position.
            if (options.Count < 2)
            {
                // If there's only one possible visibility, we don't need the dropdown.
                VisibilityDropdown.gameObject.SetActive(false);
                var previousPosition = NameText.transform.position;
                NameText.transform.position = new Vector3(VisibilityDropdown.transform.position.x, previousPosition.y, previousPosition.z);
            }

            if (isReadonly)
                SelectedToggle.interactable = false;
            ToggleDropdownEnabled(isReadonly);
        }

        public void ToggleSelected(bool selected)
        {
            // _memberModel can be null if the toggle changes before a member has been assigned.
            if (_memberModel == null)
                return;

            _memberModel.IsSelected = selected;
            ToggleDropdownEnabled(false);
        }

        public void ToggleDropdownEnabled(bool isReadonly)
        {
            if (_memberModel == null)
                return;

            // The dropdown is usable only when the member is selected and the view is not
            // read-only. Unselected members get the disabled colour and an italic caption.
            // Selected read-only members get the read-only colour, and the rest get the foreground
            // colour.
            VisibilityDropdown.enabled = (_memberModel.IsSelected && !isReadonly);
            var color = _memberModel.IsSelected ? (isReadonly ? ColorScheme.ReadOnlyText : ColorScheme.Foreground) : ColorScheme.DisabledText;
            VisibilityDropdown.captionText.color = color;
            NameText.color = color;
            VisibilityDropdown.captionText.fontStyle = _memberModel.IsSelected ? FontStyle.Normal : FontStyle.Italic;
        }

        public void ChangeVisibiity(int newValue)
        {
            if (_memberModel == null)
                return;

            var optionText = VisibilityDropdown.options[newValue].text;
            // Turns the option text back into a Visibility, which works because the options were
            // made from Visibility names.
            _memberModel.MemberVisibility = (Visibility) System.Enum.Parse(typeof(Visibility), optionText);
        }

        public void HideIfUnselected()
        {
            // Reads _memberModel without a null check, so SetDetails must have run first.
            if (!_memberModel.IsSelected)
                MemberElement.SetActive(false);
        }

        public void Show()
        {
            MemberElement.SetActive(true);
        }

        /// <summary>
        /// Allows the user to specify whether the object is selected by tapping the text instead of doing so specifically with the toggle.
        /// </summary>
        public void ToggleSelected()
        {
            if (IsReadonly)
                return;
            // Flipping isOn fires onValueChanged, which calls ToggleSelected(bool) and updates the
            // model.
            SelectedToggle.isOn = !SelectedToggle.isOn;
        }
    }
}
