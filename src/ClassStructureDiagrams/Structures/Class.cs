using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ClassStructureDiagrams.Structures.DataModel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ClassStructureDiagrams.Structures
{
	/// <summary>
	/// The box of one class in a diagram. A root class and the subclasses under it form one tree inside
	/// a ClassContainer; children stand in a row below their parent, centred under it.
	/// </summary>
	public class Class : MonoBehaviour, INotifyPropertyChanged
	{
		public Text NameLabel;
		public GameObject ClassDetailsPanelPrefab;
		public float ClassWidth = 2f;
		public float ClassHeight = 1f;
		public float Spacing = 0.5f;

		private StructureController _structure;
		private ClassContainer _container;
		private readonly List<Class> _children = new List<Class>();
		private Vector2 _size;
		private Vector3 _pressPosition;
		private Vector3 _dragOffset;
		private bool _dragging;

		public event PropertyChangedEventHandler PropertyChanged;

		public ClassModel Model { get; set; }

		/// <summary>
		/// Null for a root class.
		/// </summary>
		public Class Parent { get; private set; }

		public bool IsUserCreated { get; private set; }

		/// <summary>
		/// The size of this box with everything below it; the container fits its collider to it.
		/// </summary>
		public Vector2 Size
		{
			get => _size;
			private set
			{
				_size = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Size)));
			}
		}

		/// <summary>
		/// Runs while the copied icon is still inactive, so it does not rely on Awake. The model
		/// solution's classes are not registered, so they count neither for the limit nor in grading.
		/// </summary>
		public void SetupClass(StructureController structure, ClassContainer container, ClassModel model, bool userCreated)
		{
			_structure = structure;
			_container = container;
			Model = model;
			IsUserCreated = userCreated;

			if (userCreated)
				structure.RegisterClass(this);

			Layout();
		}

		public void SetNewName(string newName)
		{
			Model.Name = newName;
			NameLabel.text = newName;
		}

		/// <summary>
		/// Ancestors' public and protected members, then this class's own members of any visibility;
		/// a nearer class's member replaces a farther one of the same name.
		/// </summary>
		public void ComputeReachableMembers()
		{
			var ancestors = new List<Class>();
			for (var ancestor = Parent; ancestor != null; ancestor = ancestor.Parent)
				ancestors.Insert(0, ancestor);

			var reachable = new Dictionary<string, ReachableMember>();
			foreach (var ancestor in ancestors)
			{
				foreach (var member in ancestor.Model.GetSelectedMembers(false))
					reachable[member.Name] = new ReachableMember(member.Name, ancestor.Model.Name, member.MemberVisibility);
			}

			foreach (var member in Model.GetSelectedMembers(true))
				reachable[member.Name] = new ReachableMember(member.Name, Model.Name, member.MemberVisibility);

			Model.ReachableMembers = reachable;
			Model.InheritanceLevel = ancestors.Count;
		}

		public Class CreateChild(bool snapAfterCreation)
		{
			if (IsUserCreated && _structure.ClassLimitReached(true))
				return null;

			var childObject = Instantiate(_container.GetClassIconPrefab(), transform);
			var child = childObject.GetComponent<Class>();
			child.Parent = this;
			_children.Add(child);
			child.SetupClass(_structure, _container, _structure.GetClassModel(), IsUserCreated);
			childObject.SetActive(true);

			_container.RootClass.Layout();
			if (snapAfterCreation)
			{
				_container.ForceOnScreen(false);
				child.ShowClassDetailsPanel(true);
			}

			return child;
		}

		/// <summary>
		/// Removes this class and every class below it; a root class takes its whole container away.
		/// </summary>
		public void DeleteClass(bool snapAfterCreation)
		{
			if (IsUserCreated)
			{
				foreach (var removed in SelfAndDescendants())
					_structure.UnregisterClass(removed);
			}

			if (Parent == null)
			{
				Destroy(_container.gameObject);
				return;
			}

			Parent._children.Remove(this);
			Destroy(gameObject);
			_container.RootClass.Layout();
			if (snapAfterCreation)
				_container.ForceOnScreen(false);
		}

		private IEnumerable<Class> SelfAndDescendants()
		{
			return new[] { this }.Concat(_children.SelectMany(child => child.SelfAndDescendants()));
		}

		/// <summary>
		/// Lays out the tree below this class and sets its Size: each child's subtree gets its own
		/// width in the row, and the row is centred under this box.
		/// </summary>
		private void Layout()
		{
			foreach (var child in _children)
				child.Layout();

			var rowWidth = _children.Sum(child => child.Size.x) + Spacing * (_children.Count - 1);
			var left = -rowWidth / 2f;
			foreach (var child in _children)
			{
				child.transform.localPosition = new Vector3(left + child.Size.x / 2f, -(ClassHeight + Spacing), 0f);
				left += child.Size.x + Spacing;
			}

			var height = _children.Count == 0 ? ClassHeight : ClassHeight + Spacing + _children.Max(child => child.Size.y);
			Size = new Vector2(Mathf.Max(ClassWidth, rowWidth), height);
		}

		public void ShowClassDetailsPanel(bool selectNameField)
		{
			var canvas = FindObjectOfType<Canvas>();
			var panel = Instantiate(ClassDetailsPanelPrefab, canvas.transform);
			panel.GetComponent<ClassDetails>().Setup(Model, this, _structure, selectNameField);

			// ClassDetails.HidePanel makes the structure interactable again.
			_structure.IsInteractable = false;
		}

		private static Vector3 PointerWorldPoint()
		{
			return UnityEngine.Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}

		private void OnMouseDown()
		{
			_pressPosition = Input.mousePosition;
			_dragOffset = _container.transform.position - PointerWorldPoint();
			_dragging = false;
		}

		/// <summary>
		/// A move shorter than the drag threshold is still a click; a longer one drags the container.
		/// </summary>
		private void OnMouseDrag()
		{
			if (!_structure.IsEditable)
				return;

			if (!_dragging && (Input.mousePosition - _pressPosition).magnitude < EventSystem.current.pixelDragThreshold)
				return;

			_dragging = true;
			_structure.ActionPerformed = true;
			var target = PointerWorldPoint() + _dragOffset;
			_container.transform.position = new Vector3(target.x, target.y, _container.transform.position.z);
		}

		private void OnMouseUp()
		{
			// The release that ends a drag must not also create a class.
			if (_dragging)
				_structure.ActionPerformed = true;
		}

		private void OnMouseUpAsButton()
		{
			if (_dragging || !_structure.IsInteractable || _structure.ActionPerformed)
				return;

			_structure.ActionPerformed = true;
			ShowClassDetailsPanel(false);
		}
	}
}
