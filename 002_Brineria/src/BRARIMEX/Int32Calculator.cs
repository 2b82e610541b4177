/*
 * Supplies int arithmetic to Calculator<int> once Initialize sets Calculator<int>.Default; Sum and
 * Diff are plain int operations.
 */
namespace BRARIMEX
{

    public class Int32Calculator : Calculator<int>
    {
        public Int32Calculator() { }

        public static void Initialize()
        {
            Calculator<int>.Default = new Int32Calculator();
        }

        public override int Sum(int x, int y)
        {
            return x + y;
        }

        public override int Diff(int x, int y)
        {
            return x - y;
        }

        public override int Factor(int x, float f)
        {
            // Multiplies as float and truncates toward zero, so 7 with 0.5f gives 3, and -7 gives
            // -3.
            return (int)((float)x * f);
        }
    }

}
