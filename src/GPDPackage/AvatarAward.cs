namespace Rennetix.GPDPackage
{
    /// <summary>
    /// An avatar award entry (namespace 6), listed by GPD.AvatarAwards.
    /// </summary>
    public class AvatarAward : Entry
    {
        public AvatarAward(Entry entry)
            : base(entry)
        {
        }
    }
}
