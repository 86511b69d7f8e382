/*
 * Turns a ScrollRect into a virtualized list: only rows overlapping the viewport have cell
 * objects, and two padding LayoutElements at the top and bottom of the content stand in for the
 * rest so the layout keeps the full height. Row count, heights and cells come from the data
 * source. Setting the data source marks a reload that Update performs, and scroll changes mark a
 * refresh that LateUpdate applies once per frame. Rows leaving the viewport go to a per-identifier
 * pool under an inactive container, and GetReusableCell hands them back out. Row positions come
 * from lazily built prefix sums of row heights, searched by binary search.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(ScrollRect))]
public class UITableView : MonoBehaviour {
	
	[System.Serializable]
	public class CellVisibilityChangeEvent : UnityEvent< int, bool > {}
	/// <summary>
	/// Invoked with the row index and true when a row's cell is added, and with false when it is
	/// hidden.
	/// </summary>
	public CellVisibilityChangeEvent onCellVisibilityChanged;

	public UITableViewDataSource dataSource {
		get {
			return this.mDataSource;
		}
		set {
			this.mDataSource = value;
			this.mRequiresReload = true;
		}
	}
	private UITableViewDataSource mDataSource;
	private bool mRequiresReload;
	
	private ScrollRect mScrollRect;
	private LayoutElement mTopPadding;
	private LayoutElement mBottomPadding;

	
	// table data
	private float[] mRowHeights;
	/// <summary>
	/// mCumulativeRowHeights[i] is the bottom edge of row i; entries up to mCleanCumulativeIndex
	/// are valid, and later ones are filled on demand by GetCumulativeRowHeight.
	/// </summary>
	private float[] mCumulativeRowHeights;
	private int mCleanCumulativeIndex;
	
	private Dictionary< int, UITableViewCell >              mVisibleCells;
	/// <summary>
	/// Rows that currently have cells, as a start row and a count; HideRow and RefreshVisibleRows
	/// keep it in step with mVisibleCells.
	/// </summary>
	private UnityEngine.SocialPlatforms.Range               mVisibleRowRange;
	
	private RectTransform mReusableCellContainer;
	private Dictionary< string, LinkedList< UITableViewCell >> mReusableCells;
	
	private float mScrollY;
	private bool mRequiresRefresh;
	
	public UITableViewCell GetReusableCell(string reuseIdentifier)
	{
		LinkedList< UITableViewCell > stack;
		
		// Returns null when no cell with that identifier is pooled; otherwise the oldest stored
		// cell is taken from the front of its list.
		if (!mReusableCells.TryGetValue(reuseIdentifier, out stack)) {
			return null;
		}
		if (stack.Count == 0) {
			return null;
		}
		
		UITableViewCell cell = stack.First.Value;
		stack.RemoveFirst();

		return cell;
	}
	
	public bool isEmpty {
		get;
		set;
	}

	public void ReloadData()
	{
		// The data source must be set before this runs; an empty table clears all cells and
		// returns without building heights.
		this.mRowHeights = new float[this.mDataSource.GetNumberOfRowsForTableView(this)];
		this.isEmpty = (this.mRowHeights.Length <= 0);

		if (isEmpty) {
			this.ClearAllRows();
			return;
		}
		
		this.mCumulativeRowHeights = new float[this.mRowHeights.Length];
		this.mCleanCumulativeIndex = -1;
		
		for (int i = 0; i < this.mRowHeights.Length; i++) {
			this.mRowHeights[i] = this.mDataSource.GetHeightForRowInTableView(this, i);
		}
		
		// Content height becomes the sum of all row heights, which is the cumulative value of the
		// last row.
		this.mScrollRect.content.sizeDelta = new Vector2(this.mScrollRect.content.sizeDelta[ 0], GetCumulativeRowHeight(this.mRowHeights.Length-1));
		
		this.RecalculateVisibleRowsFromScratch();
		this.mRequiresReload = false;
	}
	
	public UITableViewCell GetCellAtRow(int row)
	{
		UITableViewCell result = null;

		mVisibleCells.TryGetValue(row, out result);

		return result;
	}
	
	public UnityEngine.SocialPlatforms.Range visibleRowRange { 
		get { 
			return this.mVisibleRowRange; 
		}
	}
	
	public void NotifyCellDimensionsChanged(int row)
	{
		float previousHeight = this.mRowHeights[row];
		this.mRowHeights[row] = this.mDataSource.GetHeightForRowInTableView(this, row);
		// Prefix sums from this row onward are now stale, so the clean index drops to row - 1 and
		// they are recomputed on next use.
		this.mCleanCumulativeIndex = Mathf.Min(this.mCleanCumulativeIndex, row - 1);
		
		if (this.mVisibleRowRange.Contains(row)) {
			UITableViewCell cell = this.GetCellAtRow(row);
			cell.GetComponent<LayoutElement>().preferredHeight = this.mRowHeights[row];
		}
		
		float deltaHeight = this.mRowHeights[row] - previousHeight;
		this.mScrollRect.content.sizeDelta = new Vector2(this.mScrollRect.content.sizeDelta.x, this.mScrollRect.content.sizeDelta.y + deltaHeight);
		
		this.mRequiresRefresh = true;
	}
	
	public float scrollableHeight {
		get {
			return this.mScrollRect.content.rect.height - (this.transform as RectTransform).rect.height;
		}
	}
	
	public float scrollY {
		get {
			return this.mScrollY;
		}
		set {
			if (this.isEmpty) {
				return;
			}
			// The upper limit is the top edge of the last row. Example: content 1000 high in a 400
			// viewport gives scrollableHeight 600, so scrollY 150 maps to normalized position
			// 0.75, because the ScrollRect counts 1 as the top.
			value = Mathf.Clamp(value, 0, GetScrollYForRow(this.mRowHeights.Length - 1, true));
			if (this.mScrollY != value) {
				this.mScrollY = value;
				this.mRequiresRefresh = true;
				
				float scrollAmount = value / scrollableHeight;
				this.mScrollRect.verticalNormalizedPosition = 1f - scrollAmount;
			}
		}
	}
	
	public float GetScrollYForRow(int row, bool above)
	{
		float sum = GetCumulativeRowHeight(row);
		if (above) {
			sum -= this.mRowHeights[row];
		}
		
		return sum;
	}
	
	//  -- respond to scrollrect changed
	private void ScrollViewValueChanged(Vector2 newScrollValue)
	{
		// Inverse of the scrollY setter: normalized 0.75 with 600 scrollable becomes scrollY 150.
		float newScrollAmount = 1f - newScrollValue.y;
		this.mScrollY = newScrollAmount * scrollableHeight;
		this.mRequiresRefresh = true;
	}
	
	// Cell Management
	private void RecalculateVisibleRowsFromScratch()
	{
		this.ClearAllRows();
		this.SetInitialVisibleRows();
	}
	
	private void ClearAllRows()
	{
		while (mVisibleCells.Count > 0) {
			this.HideRow(false);
		}
		
		mVisibleRowRange = new UnityEngine.SocialPlatforms.Range(0,0);
	}
	
	//  -- setup
	private void Awake()
	{
		this.mScrollRect = this.GetComponent<ScrollRect>();
		
		// The top padding is parented first so it stays child 0, with the bottom padding after it;
		// rows are kept between them.
		this.mTopPadding = this.CreateEmptyPaddingElement("TopPadding");
		this.mTopPadding.transform.SetParent(this.mScrollRect.content, false);
		
		this.mBottomPadding = this.CreateEmptyPaddingElement("Bottom");
		this.mBottomPadding.transform.SetParent(this.mScrollRect.content, false);
		
		this.mVisibleCells = new Dictionary< int, UITableViewCell >();
		
		this.mReusableCellContainer = new GameObject("ReusableCells", typeof(RectTransform)).GetComponent< RectTransform >();
		this.mReusableCellContainer.SetParent(this.transform, false);
		// The container is inactive so pooled cells are hidden without being destroyed.
		this.mReusableCellContainer.gameObject.SetActive(false);
		this.mReusableCells = new Dictionary< string, LinkedList< UITableViewCell > >();
	}
	
	private void Update()
	{
		if (this.mRequiresReload) {
			this.ReloadData();
		}
	}
	
	private void LateUpdate()
	{
		if (this.mRequiresRefresh) {
			this.RefreshVisibleRows();
		}
	}
	
	private void OnEnable()
	{
		this.mScrollRect.onValueChanged.AddListener(this.ScrollViewValueChanged);
	}
	
	private void OnDisable()
	{
		this.mScrollRect.onValueChanged.RemoveListener(this.ScrollViewValueChanged);
	}
	
	private UnityEngine.SocialPlatforms.Range CalculateCurrentVisibleRowRange()
	{
		float startOfVisibleArea = this.mScrollY;
		float endOfVisibleArea = this.mScrollY + (this.transform as RectTransform).rect.height;
		
		int first = this.FindIndexOfRowAtY(startOfVisibleArea);
		int last = this.FindIndexOfRowAtY(endOfVisibleArea);
		
		// Example with cumulative heights 40, 100, 150, scrollY 30 and a 60-high viewport: the
		// area 30..90 gives first row 0 and last row 1, so the range starts at 0 with count 2.
		return new UnityEngine.SocialPlatforms.Range(first, (last - first)+1);
	}
	
	private void SetInitialVisibleRows()
	{
		UnityEngine.SocialPlatforms.Range currentlyVisible = this.CalculateCurrentVisibleRowRange();
		
		for (int i = 0; i < currentlyVisible.count; i++) {
			this.AddRow(currentlyVisible.from + i, true);
		}
		
		this.mVisibleRowRange = currentlyVisible;
		this.UpdatePaddingElements();
	}
	
	private void AddRow(int row, bool atEnd)
	{
		if( row > this.mRowHeights.Length) {
			Debug.DebugBreak();
		}
		var cell = this.mDataSource.GetCellForRowInTableView(this, row);
		cell.transform.SetParent(this.mScrollRect.content, false);
		
		var cellLayoutElement = cell.GetComponent< LayoutElement >();
		if (cellLayoutElement == null) {
			cellLayoutElement = cell.gameObject.AddComponent< LayoutElement >();
		}
		cellLayoutElement.preferredHeight = this.mRowHeights[row];
		
		this.mVisibleCells[row] = cell;
		if (atEnd) {
			// SetParent appends the cell after the bottom padding, so childCount - 2 moves it just
			// before that padding; rows added at the top go to index 1, right after the top
			// padding.
			cell.transform.SetSiblingIndex(this.mScrollRect.content.childCount - 2);

		} else {
			cell.transform.SetSiblingIndex(1);
		}
		
		cell.name = row.ToString();
		onCellVisibilityChanged.Invoke(row, true);
		CheckSiblingOrder();
	}

	private void CheckSiblingOrder() {
		var childCount = this.mScrollRect.content.childCount;
		List<Transform> cells = new List<Transform>();
		for( int i=0; i<childCount; i++) {
			var child = this.mScrollRect.content.GetChild(i);
			int value;
			// Only children whose names parse as integers are rows, because AddRow names each cell
			// after its row; the paddings are left out.
			if( int.TryParse(child.name, out value)) {
				cells.Add(child);
			}
		}
		cells.Sort(CompareTransformIntegerName);
		for( int i=0; i<cells.Count; i++) {
			// Rows are placed in ascending order from index 1, keeping the top padding at 0.
			cells[i].SetSiblingIndex(i+1);
		}
	}

	private static int CompareTransformIntegerName(Transform a, Transform b) {
		int aValue;
		int.TryParse(a.name, out aValue);

		int bValue;
		int.TryParse(b.name, out bValue);

		return aValue.CompareTo(bValue);

	}
	
	public void RefreshVisibleRows()
	{
		if (this.mDataSource == null || this.mDataSource.GetNumberOfRowsForTableView(this) <= 0) {
			return;
		}

		UnityEngine.SocialPlatforms.Range currentlyVisible = this.CalculateCurrentVisibleRowRange();
		int visibleLast = this.mVisibleRowRange.Last();
		int calculatedLast = currentlyVisible.Last();
		
		// if there is no intersection, recalculate from scratch
		if (currentlyVisible.from > visibleLast || calculatedLast < this.mVisibleRowRange.from) {
			this.RecalculateVisibleRowsFromScratch();
			this.mRequiresRefresh = false;
			return;
		}
		
		// cleanup old cells
		for (int i = this.mVisibleRowRange.from; i < currentlyVisible.from; i++) {
			this.HideRow(false);
		}
		
		for (int i = calculatedLast; i < visibleLast; i++) {
			this.HideRow(true);
		}
		
		// add new cells
		for (int i = currentlyVisible.from; i < this.mVisibleRowRange.from; i++) {
			this.AddRow(i, false);
		}
		
		for (int i = visibleLast+1; i <= calculatedLast; i++) {
			this.AddRow(i, true);
		}
		
		this.mVisibleRowRange = currentlyVisible;
		this.UpdatePaddingElements();
		
		this.mRequiresRefresh = false;
	}
	
	private void UpdatePaddingElements()
	{
		float preHeight = 0f;
		for (int i = 0; i < this.mVisibleRowRange.from; i++) {
			preHeight += this.mRowHeights[i];
		}
		this.mTopPadding.preferredHeight = preHeight;
		
		// The bottom padding takes what remains of the content height after the visible rows.
		// Example: heights 40, 60, 50 with only row 1 visible give top 40 and bottom 150 - 100 =
		// 50.
		for (int i = this.mVisibleRowRange.from; i <= this.mVisibleRowRange.Last(); i++) {
			preHeight += this.mRowHeights[i];
		}
		
		float postHeight = this.mScrollRect.content.rect.height - preHeight;
		this.mBottomPadding.preferredHeight = postHeight;
	}
	
	private void HideRow(bool last)
	{
		int rowIndex = (last) ? this.mVisibleRowRange.Last() : this.mVisibleRowRange.from;
		
		var cell = this.mVisibleCells[rowIndex];
		this.StoreCellForReuse(cell);
		
		this.mVisibleCells.Remove(rowIndex);
		// Hiding the first row also advances the start, so the range always describes the
		// remaining cells.
		this.mVisibleRowRange.count--;
		
		if (last == false) {
			this.mVisibleRowRange.from++;
		}

		onCellVisibilityChanged.Invoke(rowIndex, false);
		CheckSiblingOrder();
	}
	
	private LayoutElement CreateEmptyPaddingElement(string name)
	{
		var paddingElement = new GameObject(name, new System.Type[]{ typeof(RectTransform), typeof(LayoutElement) });
		return paddingElement.GetComponent< LayoutElement >();
	}
	
	private int FindIndexOfRowAtY(float y)
	{
		return this.FindIndexOfRowAtY(y, 0, this.mCumulativeRowHeights.Length-1);
	}
	
	private int FindIndexOfRowAtY(float y, int startIndex, int endIndex)
	{
		// Binary search for the first row whose cumulative height is at least y, i.e. the row
		// containing y; a y past the content returns the last row.
		if (startIndex >= endIndex) {
			return startIndex;
		}
		
		int middleIndex = (startIndex + endIndex) / 2;
		float value = this.GetCumulativeRowHeight(middleIndex);
		
		if (value >= y) {
			return this.FindIndexOfRowAtY(y, startIndex, middleIndex);
		}
		
		return this.FindIndexOfRowAtY(y, middleIndex + 1, endIndex);
	}
	
	private float GetCumulativeRowHeight(int row)
	{
		// Extends the prefix sums only as far as the requested row. Example: heights 40, 60, 50
		// give 40, 100, 150.
		while (this.mCleanCumulativeIndex < row) {
			this.mCleanCumulativeIndex++;
			this.mCumulativeRowHeights[this.mCleanCumulativeIndex] = this.mRowHeights[this.mCleanCumulativeIndex];
			if (this.mCleanCumulativeIndex > 0) {
				this.mCumulativeRowHeights[this.mCleanCumulativeIndex] += this.mCumulativeRowHeights[this.mCleanCumulativeIndex - 1];
			}
		}
		
		return this.mCumulativeRowHeights[row];
	}
	
	private void StoreCellForReuse(UITableViewCell cell)
	{
		string reuseIdentifier = cell.reuseIdentifier;
		// Cells without a reuse identifier are destroyed instead of pooled.
		if (string.IsNullOrEmpty(reuseIdentifier)) {
			Destroy(cell.gameObject);
			return;
		}
		
		if (!this.mReusableCells.ContainsKey(reuseIdentifier)) {
			this.mReusableCells.Add(reuseIdentifier, new LinkedList< UITableViewCell >());
		}
		
		this.mReusableCells[reuseIdentifier].AddLast(cell);
		cell.transform.SetParent(this.mReusableCellContainer, false);
	}
}
