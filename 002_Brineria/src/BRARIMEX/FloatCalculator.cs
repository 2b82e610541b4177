/*
 * Supplies float arithmetic to the generic Calculator<float>. Initialize installs an instance as
 * Calculator<float>.Default, and Sum, Diff and Factor use plain float addition, subtraction and
 * multiplication.
 */
namespace BRARIMEX
{

    public class FloatCalculator : Calculator<float>
    {
        public FloatCalculator() { }

        public static void Initialize()
        {
            Calculator<float>.Default = new FloatCalculator();
        }

        public override float Sum(float x, float y)
        {
            return x + y;
        }

        public override float Diff(float x, float y)
        {
            return x - y;
        }

        public override float Factor(float x, float f)
        {
            return x * f;
        }
    }

}
