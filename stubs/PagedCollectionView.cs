// Stand-in for Silverlight's System.ComponentModel.IPagedCollectionView, the view of a paged
// source that the grid reads its paging from; WPF has no such interface.
namespace System.ComponentModel
{
    public interface IPagedCollectionView
    {
        bool CanChangePage { get; }

        int PageIndex { get; }

        int PageSize { get; }

        int TotalItemCount { get; }

        bool MoveToPage(int pageIndex);
    }
}
