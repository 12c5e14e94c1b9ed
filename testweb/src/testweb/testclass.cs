/*
 * Defines a simple id and name holder, plus a desc extension on it that returns an empty string.
 */
namespace testweb
{


    public class testclass
    {
        private string _id;
        private string _name;

        public string id
        {
            get { return _id; }
            set { _id = value; }
        }
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
    }

    public static class testclass_ext
    {
        /// <summary>
        /// The result is empty for any input, and a null instance works too because c1 is never
        /// read.
        /// </summary>
        public static string desc(this testclass c1, string desc)
        {
            return "";

        }

    }

}
