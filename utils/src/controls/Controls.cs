/*
 * Declares two enums: an internal Task naming three actions, and a public TypeIcon listing six
 * message kinds plus NONE.
 */
using System.Windows.Forms;


namespace utils.controls
{
    #region Tasks
    enum Task
    {
        CheckArray,
        MoveWindow,
        ExitWindow
    }
    #endregion

    #region TypeIcons
    public enum TypeIcon
    {
        LOGINERROR,
        ERROR,
        P2PERROR,
        WARNING,
        MESSAGE,
        QUESTION,
        NONE
    }
    #endregion

}
