/*
 * Pairs a TypeOfShare with a permissions flag; the string constructor maps a type name onto the
 * enum.
 */
using System;

namespace DataModelBase.Beans
{
	/// <summary>
	/// Summary description for ShareType.
	/// </summary>
    public class ShareType : IDisposable
    {

        private TypeOfShare type_ = TypeOfShare.None;
        private bool isPermissions_ = false;
        #region Constructors

        /// <summary>
        /// Leaves IsPermissions false.
        /// </summary>
        public ShareType(TypeOfShare shrType)
        {
            this.type_ = shrType;
        }
        public ShareType(string shrType, bool Permissions)
        {
            this.isPermissions_ = Permissions;
            // Names are matched exactly and case-sensitively: "File" gives File, but "file" or any
            // unknown name gives None, the field's initial value.
            if (shrType == "File") type_ = TypeOfShare.File;
            else if (shrType == "Game") type_ = TypeOfShare.Game;
            else if (shrType == "Video") type_ = TypeOfShare.Video;
            else if (shrType != "Video" && shrType != "Game" && shrType != "File") type_ = TypeOfShare.None;

        }

        #endregion

        #region Properties
        public TypeOfShare TypeOfShare
        {
            get { return this.type_; }
            set { this.type_ = value; }
        }
        public bool IsPermissions
        {
            get { return this.isPermissions_; }
            set { this.isPermissions_ = value; }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Holds no resources, so disposing does nothing.
        /// </summary>
        public void Dispose()
        {
        }
        #endregion
    }
}
