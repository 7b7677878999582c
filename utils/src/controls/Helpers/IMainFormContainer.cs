/*
 * A read-only contract exposing a list of active forms and a show-window flag.
 */
using System.Collections;


namespace utils.controls.Helpers
{
	public interface IMainFormContainer
	{
        ArrayList ActiveFormsList { get;}
        bool ShowWindow { get;}
    }
}
