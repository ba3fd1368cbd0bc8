using UnityEngine;

namespace ClassStructureDiagrams.Camera
{
    /// <summary>
    /// Drives the main camera's orthographic size for zoom and this object's transform for pan,
    /// from touch input, or from the mouse while nothing touches the screen.
    /// </summary>
    public class ZoomAndPan : MonoBehaviour
    {
        public      StructureController   Structure;
        public      float                 MaxOrthographicSize   = 15f;
        public      float                 StartingOrthographicSize = 4f;
        public      float                 MinOrthographicSize   = 1f;

        private     Vector3?            _centre;
        private     Vector3?            _oldCentre;
        private     Vector3             _lastDeltaCentre;
        private     CameraBounds        Bounds { get; set; }
        private     UnityEngine.Camera  Camera { get; set; }

        public void Start()
        {
            Bounds       = GetComponent<CameraBounds>();
            Camera      = UnityEngine.Camera.main;
            // Runs after CameraBounds.Awake, so the recorded bounds come from the camera size set
            // in the scene, not from StartingOrthographicSize.
            Camera.orthographicSize = StartingOrthographicSize;
        }

        public void Update()
        {
            // Make sure the window can currently be interacted with
            if (!Structure.IsInteractable) return;

            // On a device with both, the mouse is handled only while nothing touches the screen, so
            // the two handlers never feed the centre in the same frame.
            if (Application.isMobilePlatform || Input.touchSupported)
            {
                HandleTouchBehavior();
            }

            if (Input.mousePresent && Input.touchCount == 0)
            {
                HandleMouseBehavior();
            }
        }

        /// <summary>
        /// Listens for two finger touch on the canvas, then calculates zoom and pan over the duration of the gesture
        /// </summary>
        public void HandleTouchBehavior()
        {
            if (Input.touchCount != 2)
                return;

            // Get two touches
            Touch touch0  = Input.GetTouch(0),
                  touch1  = Input.GetTouch(1);

            // Reset the centre when either touch is ending
            if (touch0.phase == TouchPhase.Ended || touch1.phase == TouchPhase.Ended) {
                // Clearing both centres makes the next gesture start with a zero delta instead of
                // jumping from where the last one ended.
                _centre = null;
                _oldCentre = null;
                return;
            }

            // Calculate zoom delta
            Vector2 prevTouch0Position = touch0.position - touch0.deltaPosition,
                    prevTouch1Position = touch1.position - touch1.deltaPosition;
            // Positive when the fingers move together (pinch in), which grows the orthographic
            // size and so zooms out.
            float   deltaOrthSize  = (prevTouch0Position - prevTouch1Position).magnitude - (touch0.position - touch1.position).magnitude;
            
            // Calculate centre position change
            Vector3     viewportCentre = Camera.ScreenToWorldPoint((touch0.position + touch1.position) / 2);
            bool        shouldPan;
            Vector3     deltaCentre    = HandleCentre(viewportCentre, out shouldPan);

            // Apply zoom and pan transformation
            if (shouldPan) Pan(deltaCentre);
            // Scales pixel distance to world size; a 100 pixel pinch changes the size by 1.
            Zoom(deltaOrthSize * .01f);
        }

        public void HandleMouseBehavior()
        {
            // Zooming
            if (Input.GetAxis("Mouse ScrollWheel") != 0) Zoom(Input.GetAxis("Mouse ScrollWheel") * 3);
            
            // Reset centre when the right button is released
            if (Input.GetKeyUp(KeyCode.Mouse1))
            {
                _centre = null;
                _oldCentre = null;
                return;
            }

            // Panning on right-button drag
            if (Input.GetKey(KeyCode.Mouse1))
            {
                var viewportCentre =  Camera.ScreenToWorldPoint(Input.mousePosition);
                bool shouldPan;
                var deltaCentre    = HandleCentre(viewportCentre, out shouldPan);
                if (shouldPan) Pan(deltaCentre);
            }
        }

        /// <summary>
        /// Zoom by modifying the orthographicSize of the camera, which zooms in proportion to the width of the window
        /// </summary>
        /// <param name="deltaMagnitude">the size of zoom transformation of the camera</param>
        public void Zoom(float deltaMagnitude)
        {
            var oldSize                 = Camera.orthographicSize;
            // Clamped after adding so large deltas stop at the limits rather than being ignored.
            Camera.orthographicSize    += deltaMagnitude;
            Camera.orthographicSize     = Mathf.Clamp(Camera.orthographicSize, MinOrthographicSize, MaxOrthographicSize);
            // As with a pan, a zoom that takes the view outside the recorded bounds is undone.
            if (!Bounds.IsViewportInBounds())
                Camera.orthographicSize = oldSize;
        }

        /// <summary>
        /// Pan the camera by some delta centre, reverting back to previous position if it ends up outside bounds
        /// </summary>
        /// <param name="deltaCentre">change in viewport centre -- should be negative to mimic touch</param>
        public void Pan(Vector3 deltaCentre)
        {
            // The delta is negated so content follows the finger or pointer, as if dragging the
            // diagram.
            var translate = new Vector3(-deltaCentre.x, -deltaCentre.y, 0);
            transform.Translate(translate);
            // If the move takes the view outside the recorded bounds, it is undone completely
            // rather than clamped to the edge.
            if (!Bounds.IsViewportInBounds())
                transform.Translate(-translate);
        }

        /// <summary>
        /// Handles the viewport centre and calculates the appropriate pan transformation to be applied within the Pan method
        /// </summary>
        /// <param name="newCentre">the current screen position of the viewport centre</param>
        /// <param name="shouldPan">true if this frame should have the camera transform updated by the resulting deltaCentre</param>
        /// <returns>the change in centre position between the old centre and the current centre</returns>
        public Vector3 HandleCentre(Vector3 newCentre, out bool shouldPan)
        {
	        // Returns the world-space movement of the gesture centre since the previous call; the
	        // first call after a reset returns zero with no pan.
	        Vector3 deltaCentre;
	        if (_centre == null)
	        {
	            deltaCentre = new Vector3();
	            shouldPan   = false;
	        }
	        else
	        {
		        deltaCentre   = newCentre - _centre.Value;
		        // A centre equal to the one two calls ago means the camera's own move shifted the
		        // world point back, so panning is skipped to avoid oscillation.
		        if (_oldCentre != null && newCentre.x.Equals(_oldCentre.Value.x) && newCentre.y.Equals(_oldCentre.Value.y))
			        shouldPan = false;
		        else
		        {
			        // Panning only happens when the delta keeps the sign of the last delta on both
			        // axes, which drops single-frame reversals; a zero component matches either
			        // sign.
			        shouldPan = ((_lastDeltaCentre.x <= 0 && deltaCentre.x <= 0) || (_lastDeltaCentre.x >= 0 && deltaCentre.x >= 0))
			                    && ((_lastDeltaCentre.y <= 0 && deltaCentre.y <= 0) || (_lastDeltaCentre.y >= 0 && deltaCentre.y >= 0));
		        }
		        
	        }

	        // Order matters: _oldCentre must take the previous _centre before it is overwritten.
	        _oldCentre       = _centre;
	        _centre          = newCentre;
	        _lastDeltaCentre = deltaCentre;
	        return deltaCentre;
        }
    }
}
