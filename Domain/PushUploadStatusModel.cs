/*
 * Immutable snapshot of videos awaiting upload, giving their count and total size. The size is a
 * long, so large totals don't overflow an int.
 */
namespace Minotor.Boundary.Domain
{
    public class PushUploadStatusModel
    {
        public PushUploadStatusModel(int videosAwaitingUploadCount, long videosAwaitingUploadSize)
        {
            VideosAwaitingUploadCount = videosAwaitingUploadCount;
            VideosAwaitingUploadSize = videosAwaitingUploadSize;
        }

        public int VideosAwaitingUploadCount { get; }

        public long VideosAwaitingUploadSize { get; }
    }
}
