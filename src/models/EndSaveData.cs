/*
 * What is saved to endSave.txt on exit and read back at the next start: the last search's filters.
 */
namespace file_uploader7.models
{
    class EndSaveData
    {
        public AcquireData acquireData { get; set; }
    }
}
