/*
 * Immutable pair of a display string and an arbitrary value, both read back through get-only
 * properties.
 */
namespace utils.controls.Helpers
{
    public class ComboBoxMember
    {
        //Private fields
        private string Name_;
        private object Value_;

        public ComboBoxMember(string displayMember, object valueMember)
        {
            Name_ = displayMember;
            Value_ = valueMember;
        }

        public string Name
        {
            get { return Name_; }
        }
        public object Value
        {
            get { return Value_; }
        }
    }
}
