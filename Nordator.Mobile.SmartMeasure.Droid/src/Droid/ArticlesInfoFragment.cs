/*
 * Builds the dialog's view from the current position. It copies the position's ArticleInfos into a
 * list, the adapter groups that list, and every group is expanded before the view is returned. The
 * adapter fills header and row views straight from its groups and reuses convertView when Android
 * passes one in. GetGroup and GetChild hand out no item objects, and no row can be selected.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;

namespace Nordator.Mobile.SmartMeasure.Droid
{
    /// <summary>
    /// Dialog with the articles of the current position (its ArticleInfos): one group per article
    /// type, its articles' full numbers below.
    /// </summary>
    public class ArticlesInfoFragment : DialogFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.ArticlesInfoFragment, container, false);
            var list = view.FindViewById<ExpandableListView>(Resource.Id.expArticlesInfo);
            var position = ProjectsProvider.Instance.GetCurrentPosition();
            // ToList copies the articles at this moment, so the adapter works on a snapshot for
            // the lifetime of this view.
            var adapter = new ArticleInfosAdapter(Activity, position.ArticleInfos.ToList());
            list.SetAdapter(adapter);
            // Expanding every group up front shows each article's full number without a tap.
            for (int i = 0; i < adapter.GroupCount; i++)
            {
                list.ExpandGroup(i);
            }
            return view;
        }

        private class ArticleInfosAdapter : BaseExpandableListAdapter
        {
            private Activity activity;
            private List<IGrouping<string, ArticleInfo>> groups;

            public ArticleInfosAdapter(Activity activity, List<ArticleInfo> articleInfos)
            {
                this.activity = activity;
                // GroupBy orders groups by the first appearance of each Typ and keeps the original
                // order inside a group. For example, types A, B, A give group A with two articles,
                // then group B.
                groups = articleInfos.GroupBy(x => x.Typ).ToList();
            }

            public override int GroupCount
            {
                get { return groups.Count; }
            }

            public override bool HasStableIds
            {
                get { return false; }
            }

            public override int GetChildrenCount(int groupPosition)
            {
                return groups[groupPosition].Count();
            }

            public override Java.Lang.Object GetGroup(int groupPosition)
            {
                // The views read groups directly, so no Java object is needed for a group or a
                // child.
                return null;
            }

            public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
            {
                return null;
            }

            public override long GetGroupId(int groupPosition)
            {
                // Positions serve as ids. HasStableIds reports false, so the ids are not promised
                // to stay with an item.
                return groupPosition;
            }

            public override long GetChildId(int groupPosition, int childPosition)
            {
                return childPosition;
            }

            public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
            {
                // A recycled header from Android is reused, otherwise a new one is inflated
                // without a parent. The text is set in both cases, so a reused view shows the
                // current type.
                var view = convertView ?? activity.LayoutInflater.Inflate(Resource.Layout.ArticleInfosHeaderCell, null);
                view.FindViewById<TextView>(Resource.Id.textArticleInfosHeader).Text = groups[groupPosition].Key;
                return view;
            }

            public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
            {
                var view = convertView ?? activity.LayoutInflater.Inflate(Resource.Layout.ArticleInfoCell, null);
                // ElementAt walks the group from its start; for example, child 3 passes over three
                // articles first.
                view.FindViewById<TextView>(Resource.Id.textArticleInfo).Text = groups[groupPosition].ElementAt(childPosition).FullNumber;
                return view;
            }

            /// <summary>
            /// Rows only display numbers, so tapping one selects nothing.
            /// </summary>
            public override bool IsChildSelectable(int groupPosition, int childPosition)
            {
                return false;
            }
        }
    }
}
