/*
 * FAQ screen built on an expandable list. Questions and answers are two string-array resources
 * matched by index. Each question is a group header with an up or down arrow, and each header has
 * exactly one child row showing its answer. Both row kinds inflate the same item layout and then
 * restyle it: bold with a header background for questions, grey with a detail background and a
 * hidden arrow for answers.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Graphics;

namespace Hamper.Droid
{
	public class FAQFragment : Android.App.Fragment
	{
		private ExpandableListView faqList;

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate (Resource.Layout.layout_faq, container, false);

			faqList = view.FindViewById<ExpandableListView> (Resource.Id.ExpandableListViewFAQ);
			faqList.SetAdapter (new FAQListAdapter (this.Activity));

			return view;
		}

		private class FAQListAdapter : BaseExpandableListAdapter
		{
			readonly Activity _activity;
			/// <summary>
			/// Both arrays are read once, in the constructor. The answers array needs at least as
			/// many entries as the questions array, because GetChildView indexes it by group
			/// position.
			/// </summary>
			readonly string[] _questions;
			readonly string[] _answers;

			public FAQListAdapter (Activity activity)
			{
				_activity = activity;
				_questions = _activity.Resources.GetStringArray (Resource.Array.FrequentlyAskedQuestions);
				_answers = _activity.Resources.GetStringArray (Resource.Array.FrequentlyAskedQuestionsAnswers);
			}

			/// <summary>
			/// Ids are plain positions, and they stay fixed because the arrays never change after
			/// construction.
			/// </summary>
			public override bool HasStableIds {
				get {
					return true;
				}
			}

			/// <summary>
			/// No data objects are handed out. The row views read the arrays directly by position.
			/// </summary>
			public override Java.Lang.Object GetGroup (int groupPosition)
			{
				return null;
			}

			public override int GroupCount {
				get {
					return _questions.Length;
				}
			}

			public override long GetGroupId (int groupPosition)
			{
				return groupPosition;
			}

			public override View GetGroupView (int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
			{
				// Recycled views are reused when available. Since groups and children share one
				// layout, every style property is set again on each call.
				if (convertView == null) {
					LayoutInflater inflater = _activity.GetSystemService (Context.LayoutInflaterService) as LayoutInflater;
					convertView = inflater.Inflate (Resource.Layout.faq_list_item, null);
				}

				LinearLayout itemContainer = convertView.FindViewById<LinearLayout> (Resource.Id.faqContainerLayout);
				itemContainer.SetBackgroundResource (Resource.Drawable.faq_list_header);

				ImageView indicator = convertView.FindViewById<ImageView> (Resource.Id.ivArrow);
				// An up arrow means the answer is open; a down arrow means it is collapsed.
				if (isExpanded)
					indicator.SetImageResource (Resource.Mipmap.up_arrow);
				else
					indicator.SetImageResource (Resource.Mipmap.down_arrow);

				TextView itemTitle = convertView.FindViewById<TextView> (Resource.Id.txtItem);
				itemTitle.Text = _questions [groupPosition];
				itemTitle.SetTypeface (Typeface.DefaultBold, TypefaceStyle.Bold);

				return convertView;
			}

			public override Java.Lang.Object GetChild (int groupPosition, int childPosition)
			{
				return null;
			}

			public override long GetChildId (int groupPosition, int childPosition)
			{
				return childPosition;
			}

			public override int GetChildrenCount (int groupPosition)
			{
				// Each question has exactly one child, its answer, so childPosition is always 0.
				return 1;
			}

			public override View GetChildView (int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
			{
				if (convertView == null) {
					LayoutInflater inflater = _activity.GetSystemService (Context.LayoutInflaterService) as LayoutInflater;
					convertView = inflater.Inflate (Resource.Layout.faq_list_item, null);
				}

				TextView itemDescription = convertView.FindViewById<TextView> (Resource.Id.txtItem);
				// The answer is chosen by groupPosition, not childPosition.
				itemDescription.Text = _answers [groupPosition];
				// Medium grey, 155 on each channel, sets answers apart from the bold questions.
				itemDescription.SetTextColor (Color.Rgb (155, 155, 155));

				LinearLayout itemContainer = convertView.FindViewById<LinearLayout> (Resource.Id.faqContainerLayout);
				itemContainer.SetBackgroundResource (Resource.Drawable.faq_list_detail);
				convertView.FindViewById<ImageView> (Resource.Id.ivArrow).Visibility = ViewStates.Gone;

				return convertView;
			}

			public override bool IsChildSelectable (int groupPosition, int childPosition)
			{
				// Answer rows do not respond to taps.
				return false;
			}
		}
	}
}
