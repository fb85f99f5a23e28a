namespace eDSCS2C
{
    public class FixFPU
    {
        // Restore exception mask to control all floating-point exceptions.
        const int _MCW_EM      = 0x0008001f;   /* Interrupt Enable Mask */
        const int _EM_OVERFLOW = 0x00000004;   /* overflow */

        public static void ResetFPU()
        {
            // Every floating-point exception stays masked except overflow.
            Module._controlfp(~_EM_OVERFLOW, _MCW_EM);
        }
    }
}
