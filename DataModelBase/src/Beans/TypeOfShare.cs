/*
 * Share kinds; None is zero, so a default value means None.
 */
namespace DataModelBase.Beans
{
    public enum TypeOfShare { File = 1, Game = 2, Video = 3, None = 0 };


}
