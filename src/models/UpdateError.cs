/*
 * The table service's answers to an update that failed: Error1Update is one entry of the list
 * given for ids it could not update, Error2Update the single object given for a request it
 * refused as a whole.
 */
namespace file_uploader7.models
{
    class Error1Update
    {
        public string message { get; set; }
    }

    class Error2Update
    {
        public string message { get; set; }
    }
}
