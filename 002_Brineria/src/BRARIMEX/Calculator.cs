using BRARIMEX.Syntax;

namespace BRARIMEX {
	public abstract class Calculator<T>: IFluentSyntax  {
		public static Calculator<T> Default;

		/// <summary>
		/// This runs once for each closed Calculator&lt;T&gt; and registers every calculator listed
		/// below. A T with no registered calculator leaves Default null.
		/// </summary>
		static Calculator() {
			Calculator<T>.InitializeBaseTypeDefaults();
			Calculator<T>.InitializeUnityTypeDefaults();
		}
		
		static void InitializeUnityTypeDefaults() {
			// custom unity types.
			Vector3Calculator.Initialize();
			Matrix4x4Calculator.Initialize();
		}

		static void InitializeBaseTypeDefaults() {
			Int32Calculator.Initialize();
			FloatCalculator.Initialize();
		}

		public abstract T Sum(T x, T y);
		public abstract T Diff(T x, T y);
		public abstract T Factor(T x, float f);
	}
	
	public class Vector3Calculator: Calculator<UnityEngine.Vector3> {
		public static void Initialize() {
			// Vector3 operators are component-wise. For example, (1,2,3) times 2 gives (2,4,6).
			Calculator<UnityEngine.Vector3>.Default = new Vector3Calculator();
		}

		public override UnityEngine.Vector3 Sum(UnityEngine.Vector3 x, UnityEngine.Vector3 y) {
			return x + y;
		}
		
		public override UnityEngine.Vector3 Diff(UnityEngine.Vector3 x, UnityEngine.Vector3 y) {
			return x - y;	
		}

		public override UnityEngine.Vector3 Factor(UnityEngine.Vector3 x, float f)
		{
			return x * f;
		}
	}

	public class Matrix4x4Calculator: Calculator<UnityEngine.Matrix4x4> {
		public static void Initialize() {
			// The inherited static Default here is Calculator<Matrix4x4>.Default, the same field
			// the explicit form above sets.
			Default = new Matrix4x4Calculator();
		}

		/// <summary>
		/// For each rule, sums all cell of the rule.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public override UnityEngine.Matrix4x4 Sum(UnityEngine.Matrix4x4 x, UnityEngine.Matrix4x4 y) {
			// Matrix4x4 is a struct, so x is a copy. The caller's matrices are never changed.
			x.m00 += y.m00; x.m01 += y.m01; x.m02 += y.m02; x.m03 += y.m03;
			x.m10 += y.m10; x.m11 += y.m11; x.m12 += y.m12; x.m13 += y.m13;
			x.m20 += y.m20; x.m21 += y.m21; x.m22 += y.m22; x.m23 += y.m23;
			x.m30 += y.m30; x.m31 += y.m31; x.m32 += y.m32; x.m33 += y.m33;
			return x;
		}

		/// <summary> For each rule, calculates the difference of all cell of the rule. </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public override UnityEngine.Matrix4x4 Diff(UnityEngine.Matrix4x4 x, UnityEngine.Matrix4x4 y) {
			x.m00 -= y.m00; x.m01 -= y.m01; x.m02 -= y.m02; x.m03 -= y.m03;
			x.m10 -= y.m10; x.m11 -= y.m11; x.m12 -= y.m12; x.m13 -= y.m13;
			x.m20 -= y.m20; x.m21 -= y.m21; x.m22 -= y.m22; x.m23 -= y.m23;
			x.m30 -= y.m30; x.m31 -= y.m31; x.m32 -= y.m32; x.m33 -= y.m33;
			return x;
		}

		/// <summary> For each cell in the matrix, multiplies with a factor. </summary>
		/// <param name="x"></param>
		/// <param name="f"></param>
		/// <returns></returns>
		public override UnityEngine.Matrix4x4 Factor(UnityEngine.Matrix4x4 x, float f) {
			// Every cell is scaled, including the translation column and the bottom row. It is not
			// a scaling transform.
			x.m00 *= f; x.m01 *= f; x.m02 *= f; x.m03 *= f;
			x.m10 *= f; x.m11 *= f; x.m12 *= f; x.m13 *= f;
			x.m20 *= f; x.m21 *= f; x.m22 *= f; x.m23 *= f;
			x.m30 *= f; x.m31 *= f; x.m32 *= f; x.m33 *= f;
			return x;
		}
	}
}
