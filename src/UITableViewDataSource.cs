/// <summary>
/// Supplies a table view with its row count, then a height and a cell for each row index.
/// </summary>
public interface UITableViewDataSource
{
	int GetNumberOfRowsForTableView(UITableView tableView);
	float GetHeightForRowInTableView(UITableView tableView, int row);
	UITableViewCell GetCellForRowInTableView(UITableView tableView,int row);
}
