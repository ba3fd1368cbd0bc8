using UnityEngine;

namespace ClassStructureDiagrams.Camera
{
    /// <summary>
    /// Records the world-space rectangle visible when the scene loads and treats it as the limit
    /// that panning may never leave.
    /// </summary>
    public class CameraBounds : MonoBehaviour
    {
        public              float   ControlPanelBuffer = 1f;
        public              Vector3 TopRightWorldPoint { get; set; }
        public              Vector3 BottomLeftWorldPoint { get; set; }

        private void Awake()
        {
            // Viewport (0,0) is the bottom-left corner; the bottom edge is raised by
            // ControlPanelBuffer so that strip counts as outside the bounds.
            var bottomLeftPoint = UnityEngine.Camera.main.ViewportToWorldPoint(new Vector3());
            bottomLeftPoint.y += ControlPanelBuffer;
            BottomLeftWorldPoint = bottomLeftPoint;
            TopRightWorldPoint = UnityEngine.Camera.main.ViewportToWorldPoint(new Vector3(1, 1));
        }

        /// <summary>
        /// Retrieves the current bottom left viewport point in world coords as a Vector3 object.  Accounts for buffer from the control panel on the bottom left.
        /// </summary>
        /// <returns>Vector3 object corresponding to the current point.</returns>
        public Vector3 GetCurrentBottomLeftPoint()
        {
            // Same buffer as in Awake, so that current and recorded corners compare on equal
            // terms.
            Vector3 bottomLeftPoint = UnityEngine.Camera.main.ViewportToWorldPoint(new Vector3());
            bottomLeftPoint.y += ControlPanelBuffer;
            return bottomLeftPoint;
        }

        /// <summary>
        /// Retrieves the current top right viewport point in world coords as a Vector3 object.
        /// </summary>
        /// <returns>Vector3 object corresponding to the current point.</returns>
        public Vector3 GetCurrentTopRightPoint()
        {
            return UnityEngine.Camera.main.ViewportToWorldPoint(new Vector3(1, 1 ));
        }

        /// <summary>
        /// Determines if the current viewport (retrieved through the static Camera.main) is within these bounds.  Accounts for buffer from the control panel on the bottom left.
        /// </summary>
        /// <returns>TRUE if the camera is within the bounds, else FALSE.</returns>
        public bool IsViewportInBounds()
        {
            Vector3 botLeft = GetCurrentBottomLeftPoint(), topRight = GetCurrentTopRightPoint();
            // Each edge is checked separately; after zooming in, the view is smaller than the
            // recorded area and can move inside it, but after zooming out past the start size at
            // least one edge fails.
            var leftXInBounds   = botLeft.x  >= BottomLeftWorldPoint.x;
            var bottomYInBounds = botLeft.y  >= BottomLeftWorldPoint.y;
            var rightXInBounds  = topRight.x <= TopRightWorldPoint.x;
            var topYInBounds    = topRight.y <= TopRightWorldPoint.y;
            return leftXInBounds && bottomYInBounds && rightXInBounds && topYInBounds;
        }
    }
}
