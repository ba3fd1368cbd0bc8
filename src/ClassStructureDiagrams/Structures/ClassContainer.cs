/*
 * Holds one top-level class in the diagram and keeps it inside the camera's view. SetupContainer
 * first tests the container's collider against the camera bounds and creates the root class only
 * when it fits. After that, the root class's Size changes resize the collider through Resize.
 * Whenever the transform reports a change, Update calls ForceOnScreen to push the container back
 * inside the bounds.
 */
using ClassStructureDiagrams.Camera;
using ClassStructureDiagrams.Structures.DataModel;
using UnityEngine;

namespace ClassStructureDiagrams.Structures
{
	[RequireComponent(typeof(BoxCollider2D))]
	public class ClassContainer : MonoBehaviour
	{
		public GameObject ClassIconPrefab;

		public Class RootClass { get; set; }

		/// <summary>
		/// Extra width and height added to the class size for the collider, half on each side.
		/// </summary>
		public float ColliderPadding = 0.5f;

		private StructureController _structure;

		private void Update()
		{
			//boundary enforcement
			if (transform.hasChanged)
			{
				ForceOnScreen(false);
			}
		}

		public bool SetupContainer(StructureController structure, Vector3 mouseWorldPoint, bool userCreated = true)
		{
			_structure = structure;

			// In test mode nothing moves; a container already outside the view is reported, so the
			// caller can discard it.
			if(ForceOnScreen(true))
			{
				return false;
			}

			CreateRootClass(mouseWorldPoint, userCreated);
			return true;
		}

		private void CreateRootClass(Vector3 mouseWorldPoint, bool userCreated)
		{
			// create the root class icon
			var newRootClassIcon = Instantiate(ClassIconPrefab, new Vector3(mouseWorldPoint.x, mouseWorldPoint.y, transform.localPosition.z - 0.1f), Quaternion.identity);

			// The icon sits 0.1 lower on z than the container. Resize is subscribed before
			// SetupClass runs, so any Size change raised during setup already resizes the
			// collider.
			RootClass = newRootClassIcon.GetComponent<Class>();
			RootClass.PropertyChanged += Resize;
			newRootClassIcon.transform.SetParent(transform);

			// call setup for the class
			RootClass.SetupClass(_structure, this, _structure.GetClassModel(), userCreated);

			// make the root class visible
			newRootClassIcon.SetActive(true);
		}

		public void SetActiveAndShowRootDetailsPanel()
		{
			// make the root class visible
			gameObject.SetActive(true);

			// show the details for the new class
			RootClass.ShowClassDetailsPanel(true);
		}

		public GameObject GetClassIconPrefab()
		{
			return ClassIconPrefab;
		}

		public void Resize(object sender, System.ComponentModel.PropertyChangedEventArgs args)
		{
			// Example: Size (4, 6), ClassHeight 2 and padding 0.5 give a collider of (4.5, 6.5)
			// with offset (0, -2). The top edge then stays just above the ClassHeight band, and
			// the extra height extends downward.
			if(args.PropertyName == nameof(Class.Size))
			{
				var newSize = RootClass.Size;
				GetComponent<BoxCollider2D>().size = newSize + new Vector2(ColliderPadding, ColliderPadding);
				GetComponent<BoxCollider2D>().offset = new Vector2(0, (newSize.y - RootClass.ClassHeight) * -0.5f);
			}
		}

		public bool ForceOnScreen(bool testOnly)
		{
			var collider = GetComponent<BoxCollider2D>();
			var colliderBounds = collider.bounds;
			var cameraBounds = UnityEngine.Camera.main.GetComponent<CameraBounds>();
			var screenMin = cameraBounds.BottomLeftWorldPoint;
			var screenMax = cameraBounds.TopRightWorldPoint;

			// These bounds include the padding, while the correction below uses the unpadded size.
			var insideLeftBoundary = colliderBounds.min.x >= screenMin.x;
			var insideBottomBoundary = colliderBounds.min.y >= screenMin.y;
			var insideRightBoundary = colliderBounds.max.x <= screenMax.x;
			var insideUpperBoundary = colliderBounds.max.y <= screenMax.y;

			if (insideLeftBoundary && insideRightBoundary && insideBottomBoundary && insideUpperBoundary)
			{
				//inside the bounds, we don't need to do anythign
				return false;
			}

			if(testOnly)
			{
				return true;
			}

			//half of the with and height of the class (minus padding)
			var size = collider.size - new Vector2(ColliderPadding, ColliderPadding);

			var halfWidth = size.x / 2f;
			var halfHeight = size.y / 2f;
			var yOffset = collider.offset.y;

			var changeInPosition = new Vector3();

			var position = transform.position;

			// Left is checked before right, and bottom before top, so a container larger than the
			// view is aligned to the left and bottom edges.
			if (!insideLeftBoundary)
			{
				// Subtracting this sets x to screenMin.x + halfWidth. For example, x -9,
				// screenMin.x -10 and halfWidth 2 give a change of -1 and a new x of -8, which
				// puts the unpadded left edge on the boundary.
				changeInPosition.x = (position.x - screenMin.x) - (halfWidth);
			}
			else if (!insideRightBoundary)
			{
				changeInPosition.x = (position.x - screenMax.x) + (halfWidth);
			}

			if (!insideBottomBoundary)
			{
				// yOffset accounts for the collider centre sitting below the transform, so the
				// unpadded bottom of the collider, not the transform, lands on screenMin.y.
				changeInPosition.y = (position.y - screenMin.y) - (halfHeight) + yOffset;
			}
			else if (!insideUpperBoundary)
			{
				changeInPosition.y = (position.y - screenMax.y) + (halfHeight) + yOffset;
			}

			transform.position -= changeInPosition;
			return true;
		}
	}
}
