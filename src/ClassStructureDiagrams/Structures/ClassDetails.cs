/*
 * Runs the edit panel for one class in the diagram. Setup must be called first: it stores the
 * class's model, its on-screen Class and the StructureController. It then builds a row for each
 * field and method and locks or disables controls for read-only views and non-inheritance
 * problems. The name the user types is checked through the controller, both when the panel is
 * submitted and before a child is added. Closing, adding a child and deleting all go through
 * HidePanel, which marks an action as done, makes the structure interactable again and destroys
 * the panel.
 */
using System.Collections.Generic;
using System.Linq;
using ClassStructureDiagrams.Structures.DataModel;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace ClassStructureDiagrams.Structures
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class ClassDetails : MonoBehaviour
    {
        public GameObject ClassMemberRowPrefab;
        public GameObject FieldsPane;
        public GameObject MethodsPane;
        public Text ToggleUnselectedButtonLabel;
        public InputField ClassNameField;
        public Button AddChildButton;
        public Button DeleteClassButton;
        /// <summary>
        /// These three are set only in Setup; every other method assumes Setup has already run.
        /// </summary>
        private ClassModel ClassModel { get; set; }
        private Class SourceClass { get; set; }
        private StructureController Structure { get; set; }


        private List<string> _availableVisibilities;
        /// <summary>
        /// Filled once, on first use, from the problem's visibilities as strings. Structure must
        /// therefore be set before the first row is built.
        /// </summary>
        private List<string> AvailableVisibilities => _availableVisibilities ?? (_availableVisibilities = Structure.Problem.Visibilities.Select(e => e.ToString()).ToList());

        /// <summary>
        /// Every row built for this panel, kept so SetUnselectedDisplay can hide or show them all.
        /// </summary>
        private readonly List<ClassMember> _memberUiElements = new List<ClassMember>();


        // This method serves in lieu of a constructor, as Unity handles the instantiation & initialisation of panels when "spawning" them.
        public void Setup(ClassModel classModel, Class sourceClass, StructureController structure, bool selectNameField)
        {
            ClassModel = classModel;
            Structure = structure;
            SourceClass = sourceClass;

            // Fields are filled before methods, and both add their rows to the same list.
            PopulateMemberPane(FieldsPane, ClassModel.Fields);
            PopulateMemberPane(MethodsPane, ClassModel.Methods);
            SetUnselectedDisplay();             // Hide the unselected fields, if that is the default for this class.

            ClassNameField.text = ClassModel.Name;

            // Read-only mode locks the name field and disables both the add-child and delete
            // buttons, greying their labels.
            if (structure.IsReadonly)
            {
                ClassNameField.readOnly = true;
                ClassNameField.textComponent.color = ColorScheme.ReadOnlyText;

                AddChildButton.enabled = false;
                AddChildButton.GetComponentInChildren<Text>().color = ColorScheme.DisabledText;
                DeleteClassButton.enabled = false;
                DeleteClassButton.GetComponentInChildren<Text>().color = ColorScheme.DisabledText;
            }
            else
            {
                if (selectNameField)
                    ClassNameField.Select();

                // Adding a child only stays enabled for inheritance problems.
                if (structure.Problem.TypeOfProblem != Problems.Problem.ProblemType.Inheritance)
                {
                    AddChildButton.enabled = false;
                    AddChildButton.GetComponentInChildren<Text>().color = ColorScheme.DisabledText;
                }
            }
        }


        /// <summary>
        /// Checks run in order: an empty name fails, an unchanged name succeeds, and a name already
        /// in use fails. Otherwise the rename is passed to the controller. Because the unchanged
        /// case comes first, keeping the current name never reaches ClassNameInUse.
        /// </summary>
        public bool SetClassName(string newName, bool showErrorMessage)
        {
            if (string.IsNullOrEmpty(newName))
            {
                if (showErrorMessage)
                    Structure.ShowPopupMessage("Class must have a name");
                return false;
            }

            if (ClassModel.Name == newName)
                return true;

            if (Structure.ClassNameInUse(newName))
            {
                if (showErrorMessage)
                    Structure.ShowPopupMessage("Class name already used");
                return false;
            }

            // The method returns true whether or not TrySetClassName succeeds; only the rename on
            // SourceClass depends on it.
            if (Structure.TrySetClassName(ClassModel.Name, newName))
                SourceClass.SetNewName(newName);
            return true;
        }


        private void PopulateMemberPane(GameObject pane, List<ClassMemberModel> members)
        {
            var isReadonly = Structure.IsReadonly;

            foreach (var memberModel in members)
            {
                // One row prefab per member, registered in the list before SetDetails fills it in.
                var newMember = Instantiate(ClassMemberRowPrefab);
                var classMember = newMember.GetComponent<ClassMember>();

                _memberUiElements.Add(classMember);
                classMember.SetDetails(memberModel, AvailableVisibilities, isReadonly);
                AddMemberToPane(pane, newMember);
            }
        }

        private void AddMemberToPane(GameObject pane, GameObject member)
        {
            // SetParent keeps the world transform by default, so scale, rotation and local y and z
            // are reset here to line the row up under the pane.
            member.transform.SetParent(pane.transform);

            var memberRectTransform = member.GetComponent<RectTransform>();
            memberRectTransform.localScale = new Vector3(1f, 1f, 1f);
            memberRectTransform.rotation = Quaternion.identity;
            memberRectTransform.localPosition = new Vector3(memberRectTransform.position.x, 0, 0);
        }


        public void ToggleUnselectedDisplayListener()
        {
            if (ClassModel == null)
                return;

            // The choice is stored on the model rather than the panel, so a panel opened later for
            // the same class starts from it through Setup.
            ClassModel.HideUnselected = !ClassModel.HideUnselected;
            SetUnselectedDisplay();
        }

        private void SetUnselectedDisplay()
        {
            if (ClassModel.HideUnselected)
            {
                foreach (var element in _memberUiElements)
                    element.HideIfUnselected();
                ToggleUnselectedButtonLabel.text = "Show Unselected";
            }
            else
            {
                foreach (var element in _memberUiElements)
                    element.Show();
                ToggleUnselectedButtonLabel.text = "Hide Unselected";
            }
        }


        public void SubmitAndHidePanel()
        {
            // Only user-created classes have their name checked here; other classes close without
            // a rename.
            if (SourceClass.IsUserCreated && !SetClassName(ClassNameField.text, true))
                return;     // The name was not accepted, so keep this panel open.

            HidePanel();
        }

        private void HidePanel()
        {
            Structure.ActionPerformed = true;
            Structure.IsInteractable = true;
            Destroy(gameObject);
        }


        public void AddChild()
        {
            // A rejected name first shows the reason from SetClassName, then this second message,
            // and the panel stays open.
            if (!SetClassName(ClassNameField.text, true))
            {
                Structure.ShowPopupMessage("Please name this class before adding a child to it");
                return;
            }


            Structure.ActionPerformed = true;

            // The panel closes before the child class is created.
            HidePanel();
            SourceClass.CreateChild(snapAfterCreation: true);
        }

        public void DeleteClass()
        {
            Structure.ActionPerformed = true;
            SourceClass.DeleteClass(snapAfterCreation: true);
            HidePanel();
        }


        public void ShowProblem()
        {
            // Passes false for makeInteractableAfterHidingPanel, so the structure stays
            // non-interactable while this panel is still open.
            Structure.ShowProblem(makeInteractableAfterHidingPanel: false, allowProblemRegeneration: false);
        }
    }
}
