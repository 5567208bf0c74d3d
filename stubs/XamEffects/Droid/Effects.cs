// Stand-in for XamEffects' Android part (not served here): TouchEffect and Commands work on the Forms elements themselves, so there is no platform effect to register.
namespace XamEffects.Droid
{
    public static class Effects
    {
        public static void Init()
        {
        }
    }
}
