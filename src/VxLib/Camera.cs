using System.Drawing;
using System.ComponentModel;
namespace Vectrix3D.VxLib {
  /// <summary>
  /// This class defines a camera entity for use in Vectrix3D. On creation in a Vx3dDisplay-object
  /// all shapes will be drawn from the spectrum of the camera. The camera-entity can be changed
  /// in many ways, like moving, rotating, changing perspective etc (for details, see the
  /// respective methods and properties).
  /// <br>
  /// A camera is a composite shape, and may have child-shapes attached to it.
  /// </summary>
  public class Camera : CompositeShape {

    /// <summary>
    /// Defines two different projection types
    /// </summary>
    public enum Projections {
      /// <summary>
      /// Orthographic projection
      /// </summary>
      Orthographic = 0,
      /// <summary>
      /// Perspective projection
      /// </summary>
      Perspective = 1
    }

    private Projections projection = Projections.Perspective;

    private Pointf4d position;
    private Pointf4d lookAt;

    private Vectorf4d viewer;
    private Vectorf4d camRight;

    private Matrixf4d projectionMx;

    private Frustum frustum;

    /// <summary>
    /// Create a new instance with the given frustum, viewpoint and direction.
    /// </summary>
    /// <param name="frustum">The frustum to use for this camera</param>
    /// <param name="position">The viewpoint from where to observe the scene</param>
    /// <param name="lookAt">Looking in the direction towards this point</param>
    public Camera(Frustum frustum, Pointf4d position, Pointf4d lookAt) : base() {
      this.frustum  = frustum;

      this.position = position;
      this.lookAt   = lookAt;

      updateBasis();

      // frustum must already be set, since the projection reads its Focal.
      projectionMx  = getProjectionMx();

      base.append(new SimpleBox3dShape(20.0f));

      this.properties["material"].Value = new Material(Color.LightGray);
      this.properties["visibility"].Value = ShapeProperty.Visibility.Invisible;
      this.properties["label"].Value = "Camera";
      needUpdate = true;
    }

    /// <summary>
    /// Overides the base method, handling updates of the transformation matrix that is used when rendering the scene.
    /// Build the camera from origo.
    /// </summary>
    public override void update() {
      resetTransform();
      // The transform follows lookAt, not position, so the attached box sits at the target.
      translate(Matrixf4d.translationTo(lookAt));
    }

    /// <summary>
    /// Returns the base transform matrix based on view-direction and projection settings.
    /// Read-only 
    /// </summary>
    [Browsable(false)]
    public Matrixf4d BasisMx { get {
      return getBasisMx();
    } }

    /// <summary>
    /// Returns the model-view transform matrix based on view-direction and projection settings.
    /// Read-only
    /// </summary>
    [Browsable(false)]
    public Matrixf4d ModelViewMx { get {
      // This is rebuilt and inverted on every read.
      return getBasisMx().inverse();
    } }

    /// <summary>
    /// Returns the projection transform matrix based on view-direction and projection settings.
    /// Read-only
    /// </summary>
    [Browsable(false)]
    public Matrixf4d ProjectionMx { get {
      return projectionMx;
    } }

    /// <summary>
    /// The position of the camera.
    /// </summary>
    [Browsable(false)]
    public Pointf4d Position { get {
      return position;
    } set {
      position = value;
      updateBasis();
    } }

    /// <summary>
    /// The point from where the camera looks at.
    /// </summary>
    [Browsable(false)]
    public Pointf4d LookAt { get {
      return lookAt;
    } set {
      lookAt = value;
      updateBasis();
    } }

    /// <summary>
    /// The camera viewer vector.
    /// </summary>
    [Browsable(false)]
    public Vectorf4d Viewer { get {
      return viewer;
    } }

    /// <summary>
    /// The cameras focal length. The projection matrix is then rebuilt.
    /// </summary>
    [DisplayName("Focal length")]
    [Category("Frustum")]
    [DefaultValue(-500.0f)]
    public float FocalLength { get {
      return frustum.Focal;
    } set {
      frustum.Focal = value;
      // The frustum is rebuilt before the matrix that reads its Focal.
      frustum.rebuild();
      projectionMx = getProjectionMx();
    } }

    /// <summary>
    /// The cameras projection mode. The projection matrix is then rebuilt.
    /// </summary>
    [ReadOnly(true)]
    public Projections Projection { get {
      return projection;
    } set {
      projection = value;
      projectionMx = getProjectionMx();
    } }

    /// <summary>
    /// The near clipping plane of the camera. The camera frustum is rebuilt when invoked.
    /// </summary>
    [Category("Frustum")]
    [DisplayName("Near clip-plane")]
    [DefaultValue(-1.0f)]
    public float NearPlane { get {
      // projectionMx reads only Focal and projection, so changing a clip plane rebuilds the
      // frustum but not the matrix.
      return frustum.Bounds.ZNear;
    } set {
      frustum.Bounds.ZNear = value;
      frustum.rebuild();
    } }

    /// <summary>
    /// The far clipping plane of the camera. The camera frustum is rebuilt when invoked.
    /// </summary>
    [Category("Frustum")]
    [DisplayName("Far clip-plane")]
    [DefaultValue(-2000.0f)]
    public float FarPlane { get {
      return frustum.Bounds.ZFar;
    } set {
      frustum.Bounds.ZFar = value;
      frustum.rebuild();
    } }

    /// <summary>
    /// The cameras frustum. The projection matrix is then rebuilt.
    /// </summary>
    [Browsable(false)]
    public Frustum Frustum { get {
      return frustum;
    } set {
      frustum = value;
      projectionMx = getProjectionMx();
    } }

    #region Camera movements
    /// <summary>
    /// Pitch the camera around its axis, relative to its target (ie. the camera position is changing)
    /// </summary>
    /// <param name="rad">Pitch in degrees</param>
    public void pitchRelTarget(float rad) {
      // camRight comes from the basis before the turn and is recomputed afterwards.
      rotate(position, lookAt, camRight, rad);
    }

    /// <summary>
    /// Yaw the camera around its Y-axis, relative to its target (ie. the camera position is changing)
    /// </summary>
    /// <param name="rad">Yaw in degrees</param>
    public void yawRelTarget(float rad) {
      rotate(position, lookAt, Vectorf4d.Up(), rad);
    }

    /// <summary>
    /// Move the camera towards or away from its target
    /// </summary>
    /// <param name="factor">Factor 1.0 means no change</param>
    public void zoomRelTarget(float factor) {
      // factor scales the current distance, so repeated calls compound: factor 2 doubles it and 0
      // puts the camera on its target.
      position = lookAt + viewer*factor;
      updateBasis();
    }

    /// <summary>
    /// Pitch the camera around its axis, relative to its position (ie. the target is changing)
    /// </summary>
    /// <param name="rad">Pitch in degrees</param>
    public void pitchRelPosition(float rad) {
      rotate(lookAt, position, camRight, rad);
    }

    /// <summary>
    /// Yaw the camera around its Y-axis, relative to its position (ie. the target is changing)
    /// </summary>
    /// <param name="rad">Yaw in degrees</param>
    public void yawRelPosition(float rad) {
      rotate(lookAt, position, Vectorf4d.Up(), rad);
    }

    /// <summary>
    /// Move the camera towards or away from its target
    /// </summary>
    /// <param name="factor">Factor 1.0 means no change</param>
    public void zoomRelPosition(float factor) {
      // With factor 2 the target moves halfway towards the camera. Factor 1 keeps it, and 0
      // divides by zero.
      lookAt = position + -viewer*(1.0f/factor);
      updateBasis();
    }

    private void rotate(Pointf4d point, Pointf4d relPoint, Vectorf4d relVector, float rad) {
      point.applyTransform(Matrixf4d.rotation(rad, relVector, relPoint));
      updateBasis();
    }

    /// <summary>
    /// Pan the camera to the origo (0,0,0) coordinate
    /// </summary>
    public void panToOrigo() {
      lookAt = Pointf4d.Origo();
      updateBasis();
    }
    #endregion

    /// <summary>
    /// Returns the vector-length between the cameras viewpoint and the object. Read-only
    /// </summary>
    [DisplayName("Distance to viewpoint")]
    public float distanceToObject { get {
      return viewer.length();
    } }

    /// <summary>
    /// Every change of position or lookAt must end here, or viewer and camRight go stale for the
    /// movements and matrices that read them.
    /// </summary>
    private void updateBasis() {
      // viewer points from the target to the camera, so its length is the camera distance.
      viewer  = position - lookAt;
      // If position lies straight above or below lookAt, or on it, the cross product is zero and
      // camRight has no direction to normalize.
      camRight = Vectorf4d.cross(Vectorf4d.Up(), viewer).normalize();
    }

    private Matrixf4d getBasisMx() {
      Vectorf4d right = camRight;
      Vectorf4d dir = Vectorf4d.normalize(viewer);
      // up is rebuilt from dir and right, so the three axes stay perpendicular even when viewer is
      // tilted away from world Up.
      Vectorf4d up = Vectorf4d.cross(dir, right).normalize();
      // viewer + (lookAt - Origo) equals position - Origo, so the basis is placed at the camera
      // position.
      return Matrixf4d.fromBase(right, up, dir).translate(viewer + (lookAt - Pointf4d.Origo()));
    }

    /// <summary>
    /// (int)projection is 0 for Orthographic and 1 for Perspective, so the z term of the last row
    /// is 0 or 1/Focal. With the default Focal of -500 it is -0.002. Focal must be non-zero.
    /// </summary>
    private Matrixf4d getProjectionMx() {
      return new Matrixf4d(
        1,0,                0,  0,
        0,1,                0,  0,
        0,0,                1,  0,
        0,0,(int)projection/frustum.Focal,  0
      );
    }
  }
}
