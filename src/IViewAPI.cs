using System.Collections.Generic;
using System.Text.Json;

namespace BelriNor
{
    /// <summary>
    /// Rows, columns, formulas, publishing, sharing, tags and alerts of one view.
    /// </summary>
    public interface IViewAPI
    {
        /// <summary>Adds a row of column values; returns the added row.</summary>
        JsonElement AddRow(Dictionary<string, string> columnValues, Dictionary<string, object> config);

        /// <summary>Sets the column values of the rows that match criteria (all rows when null).</summary>
        JsonElement UpdateRow(Dictionary<string, string> columnValues, string criteria, Dictionary<string, object> config);

        /// <summary>Deletes the rows that match criteria and returns how many were deleted.</summary>
        int DeleteRow(string criteria, Dictionary<string, object> config);

        /// <summary>Renames the view.</summary>
        void Rename(string newViewName, Dictionary<string, object> config);

        /// <summary>Deletes the view.</summary>
        void Delete(Dictionary<string, object> config);

        /// <summary>Copies the view as a new view and returns its ID.</summary>
        long SaveAs(string newViewName, Dictionary<string, object> config);

        /// <summary>Creates views like those of the reference view for this view, in the given folder.</summary>
        void CreateSimilarViews(long refViewId, long folderId, Dictionary<string, object> config);

        /// <summary>Asks for an auto analysis of the view.</summary>
        void AutoAnalyse(Dictionary<string, object> config);

        /// <summary>Marks the view as a favourite.</summary>
        void AddFavorite();

        /// <summary>Removes the view from the favourites.</summary>
        void RemoveFavorite();

        /// <summary>Returns the URL of the view.</summary>
        string GetViewURL(Dictionary<string, object> config);

        /// <summary>Returns the URL that embeds the view.</summary>
        string GetEmbedURL(Dictionary<string, object> config);

        /// <summary>Returns the view's private link.</summary>
        string GetPrivateURL(Dictionary<string, object> config);

        /// <summary>Creates the view's private link and returns it.</summary>
        string CreatePrivateURL(Dictionary<string, object> config);

        /// <summary>Removes the view's private link.</summary>
        void RemovePrivateAccess();

        /// <summary>Makes the view public and returns its public URL.</summary>
        string MakeViewPublic(Dictionary<string, object> config);

        /// <summary>Removes the view's public access.</summary>
        void RemovePublicAccess();

        /// <summary>Returns the view's publish settings.</summary>
        JsonElement GetPublishConfigurations();

        /// <summary>Updates the view's publish settings.</summary>
        void UpdatePublishConfigurations(Dictionary<string, object> config);

        /// <summary>Returns the caller's permissions on the view.</summary>
        JsonElement GetMyPermissions();

        /// <summary>Adds a column and returns its ID.</summary>
        long AddColumn(string columnName, string dataType, Dictionary<string, object> config);

        /// <summary>Renames a column.</summary>
        void RenameColumn(long columnId, string columnName);

        /// <summary>Deletes a column.</summary>
        void DeleteColumn(long columnId, Dictionary<string, object> config);

        /// <summary>Makes a column look up a column of another view.</summary>
        void AddLookup(long columnId, long refViewId, long refColumnId, Dictionary<string, object> config);

        /// <summary>Removes a column's lookup.</summary>
        void RemoveLookup(long columnId, Dictionary<string, object> config);

        /// <summary>Hides the given columns.</summary>
        void HideColumns(List<long> columnIds);

        /// <summary>Shows the given columns.</summary>
        void ShowColumns(List<long> columnIds);

        /// <summary>Asks for an auto analysis of a column.</summary>
        void AutoAnalyseColumn(long columnId, Dictionary<string, object> config);

        /// <summary>Copies the named formula columns to the like-named table of another workspace.</summary>
        void CopyFormulas(List<string> formulaNames, long destWorkspaceId, Dictionary<string, object> config, long? destOrgId);

        /// <summary>Asks for the view's data to be fetched again from its data source.</summary>
        void RefetchData(Dictionary<string, object> config);

        /// <summary>Returns the details of the view's last import.</summary>
        JsonElement GetLastImportDetails();

        /// <summary>Returns the view's formula columns.</summary>
        JsonElement GetFormulaColumns();

        /// <summary>Adds a formula column and returns its ID.</summary>
        long AddFormulaColumn(string formulaName, string expression, Dictionary<string, object> config);

        /// <summary>Changes a formula column's expression.</summary>
        void EditFormulaColumn(long formulaId, string expression, Dictionary<string, object> config);

        /// <summary>Deletes a formula column.</summary>
        void DeleteFormulaColumn(long formulaId, Dictionary<string, object> config);

        /// <summary>Returns the view's aggregate formulas.</summary>
        JsonElement GetAggregateFormulas();

        /// <summary>Adds an aggregate formula and returns its ID.</summary>
        long AddAggregateFormula(string formulaName, string expression, Dictionary<string, object> config);

        /// <summary>Changes an aggregate formula's expression.</summary>
        void EditAggregateFormula(long formulaId, string expression, Dictionary<string, object> config);

        /// <summary>Deletes an aggregate formula.</summary>
        void DeleteAggregateFormula(long formulaId, Dictionary<string, object> config);

        /// <summary>Returns the views built on this view.</summary>
        JsonElement GetViewDependents();

        /// <summary>Returns the formulas and lookups that name a column.</summary>
        JsonElement GetColumnDependents(long columnId);

        /// <summary>Updates the view's shared details.</summary>
        void UpdateSharedDetails(Dictionary<string, object> config);

        /// <summary>Returns the view's name, favourite flag and columns.</summary>
        JsonElement GetTableMetadata();

        /// <summary>Puts the given columns first, in the given order.</summary>
        void ReorderColumns(List<long> columnIds, Dictionary<string, object> config);

        /// <summary>Sorts the view's data by columns (sortOrder 1 ascending, 2 descending), or resets the sort.</summary>
        void SortDataByColumns(List<long> columns, int? sortOrder, bool resetSort, Dictionary<string, object> config);

        /// <summary>Returns the tags of the view.</summary>
        JsonElement GetViewTags();

        /// <summary>Adds tags to the view.</summary>
        void AddTagsToView(List<long> tagIds, Dictionary<string, object> config);

        /// <summary>Removes the given tags, or all tags, from the view.</summary>
        void RemoveTagsFromView(List<long> tagIds, bool dissociateAll, Dictionary<string, object> config);

        /// <summary>Returns the alerts of the view.</summary>
        JsonElement GetAlertsInView();

        /// <summary>Creates an alert and returns its ID.</summary>
        long CreateAlert(string alertName, Dictionary<string, object> scheduleDetails, List<Dictionary<string, object>> rules, Dictionary<string, object> config);

        /// <summary>Returns the columns an alert rule can name.</summary>
        JsonElement GetViewMetadataForAlert();
    }
}
