using System;

namespace BRARIMEX.Collections {
	/// <summary>
	/// Represents a pool of unity objects.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class UnityObjectPool<T>: Pool<T>
		where T: UnityEngine.Object
	{
		/// <summary>
		/// The object to instantiate.
		/// </summary>
		protected UnityEngine.Object @object;

		/// <summary>
		/// Null means unset. Create then uses the pose of the template component's transform, while
		/// the properties report zero and identity.
		/// </summary>
		protected Nullable<UnityEngine.Vector3> position;
		protected Nullable<UnityEngine.Quaternion> rotation;

		/// <summary> The factory method to use instead of the default instantiation. </summary>
		/// <seealso cref="Create"/>
		protected Func<UnityObjectPool<T>, T> factory;

		protected bool enableUnityDestroy = true;

		/// <summary>
		/// Initializes a new instance of the <see cref="UnityObjectPool{T}"/> class.
		/// </summary>
		/// <param name="repository"> The initial repository. </param>
		public UnityObjectPool(IPoolRepository<T> repository)
			: base(repository)
		{
			// Going through the setters makes both values non-null, so the template-transform
			// fallback applies only if a subclass clears them.
			Position = UnityEngine.Vector3.zero;
			Rotation = UnityEngine.Quaternion.identity;
		}
		/// <summary> Gets or sets the factory method when unityobject creation is needed. </summary>
		public Func<UnityObjectPool<T>, T> Factory
		{
			get { return factory; }
			set { factory = value; }
		}

		/// <summary> Gets or sets the unity object used for instantiation. </summary>
		public UnityEngine.Object Object { get { return @object; } set { @object = value; } }

		/// <summary> Gets or sets the position to build. </summary>
		public UnityEngine.Vector3 Position
		{
			get { return position ?? UnityEngine.Vector3.zero; }
			set
			{
				position = value;
			}
		}

		/// <summary> Gets or sets the rotation to build with. </summary>
		public UnityEngine.Quaternion Rotation
		{
			get { return rotation ?? UnityEngine.Quaternion.identity; }
			set
			{
				rotation = value;
			}
		}

		/// <summary> Gets or sets a value indicating whether Unity destroy should be used. </summary>
		public bool EnableUnityDestroy { get { return enableUnityDestroy; } set { enableUnityDestroy = value; } }
		public override T Create()
		{
			// A factory replaces template instantiation entirely, including the position and
			// rotation settings.
			if (factory != null) {
				return factory(this);
			}
			// With no template and no factory, Create returns null instead of throwing.
			if (@object == null) {
				return null;
			}
			var component = @object as UnityEngine.Component;
			var transform = component != null ? component.transform : null;
			if (transform != null) {
				// Instantiate returns the template's own type, so the cast throws unless the
				// template is a T.
				return (T)UnityEngine.Object.Instantiate(@object, position ?? transform.position, rotation ?? transform.rotation);
			}
			return (T)UnityEngine.Object.Instantiate(@object, Position, Rotation);
		}

		protected override void OnDestroy(T value) {
			base.OnDestroy(value);
			// base.OnDestroy always runs. Only the Unity-side destruction is skipped, leaving the
			// object's lifetime to the caller.
			if (!enableUnityDestroy) {
				return;
			}
			var unityObject = value as UnityEngine.Object;
			// Unity's bool conversion is false both for null and for objects that are already
			// destroyed.
			if (!unityObject) {
				// will be either null or destroyed.
				return;
			}
			UnityEngine.UnityExtensions.Destroy(unityObject, false);
		}

		protected override T GetKey(T value)
		{
			// The object itself is the key, as a live object's instance ID is unique to it.
			return value;
		}
	}
}
