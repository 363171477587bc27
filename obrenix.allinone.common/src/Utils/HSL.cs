/*
 * Plain mutable struct of four doubles that default to zero, with no range checks.
 */
namespace obrenix.allinone.common.Utils
{
    public struct HSL
    {
        public double A;

        public double H;

        public double L;

        public double S;
    }
}
