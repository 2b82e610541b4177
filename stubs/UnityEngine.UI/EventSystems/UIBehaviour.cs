// Stand-in for Unity's UI package (UnityEngine.UI).
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake()
		{
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDisable()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}

		protected virtual void OnValidate()
		{
		}

		protected virtual void Reset()
		{
		}

		protected virtual void OnRectTransformDimensionsChange()
		{
		}

		protected virtual void OnTransformParentChanged()
		{
		}

		protected virtual void OnCanvasGroupChanged()
		{
		}

		public bool IsDestroyed()
		{
			return this == null;
		}
	}
}
