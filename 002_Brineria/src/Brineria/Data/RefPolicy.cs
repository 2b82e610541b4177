/*
 * Reference policy whose only setting, PreferRecovery, is kept as one bit of the flags field.
 */
using BRARIMEX;

namespace Brineria.Data
{
    public class RefPolicy : IRefPolicy
    {
        protected Bit8               flags;

        public RefPolicy()
        {
        }
        
        public bool PreferRecovery
        {
            get { return flags[1]; }
            set { flags[1] = value; }
        }
    }
}
