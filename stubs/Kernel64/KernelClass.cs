// Stand-in for the native helper library Kernel64, which can't be had here.
// The readers call initKernelInstance() once in each PSTReader64Bit constructor and read nothing back.
namespace Kernel64
{
    public static class Kernel64
    {
        public static class KernelClass
        {
            public static void initKernelInstance()
            {
            }
        }
    }
}
