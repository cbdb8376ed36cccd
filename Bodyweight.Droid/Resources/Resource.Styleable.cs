/*
 * Declares, inside the nested partial Resource.Styleable class, one public static int-array field
 * for each listed Android styleable name.
 */
namespace Bodyweight.Droid
{
	public partial class Resource
	{
		public partial class Styleable
		{
			/// <summary>
			/// None of these fields has an initializer, so each holds null until something assigns
			/// it, and indexing one before that throws NullReferenceException.
			/// </summary>
			public static int[] ActionBar, ActionBarLayout, ActionMenuItemView, ActionMode, ActivityChooserView, AlertDialog, AppBarLayout, AppBarLayoutStates, AppBarLayout_Layout, AppCompatImageView, AppCompatSeekBar, AppCompatTextHelper, AppCompatTextView, AppCompatTheme, BottomNavigationView, BottomSheetBehavior_Layout, ButtonBarLayout, CardView, CollapsingToolbarLayout, CollapsingToolbarLayout_Layout, ColorStateListItem, CompoundButton, CoordinatorLayout, CoordinatorLayout_Layout, DesignTheme, DrawerArrowToggle, FloatingActionButton, FloatingActionButton_Behavior_Layout, FontFamily, FontFamilyFont, ForegroundLinearLayout, LinearLayoutCompat, LinearLayoutCompat_Layout, ListPopupWindow, MediaRouteButton, MenuGroup, MenuItem, MenuView, NavigationView, PopupWindow, PopupWindowBackgroundState, ProgressWheel, RecycleListView, RecyclerView, ScrimInsetsFrameLayout, ScrollingViewBehavior_Layout, SearchView, SnackbarLayout, Spinner, SwitchCompat, TabItem, TabLayout, TextAppearance, TextInputLayout, Toolbar, View, ViewBackgroundHelper, ViewStubCompat;
		}
	}
}
