/*
 * Applies the delta's changes to the provider's source dataset, offering each one first to the
 * dataset's PSUpdateRecord and, when that returns false, changing the source directly. BeginUpdate
 * and EndUpdate bracket a run: controls are disabled and the position is saved in FBookmark, then
 * restored, freed and re-enabled. EndUpdate depends on the bookmark BeginUpdate set, so the two
 * calls must pair.
 */
using System;
using Elrevia.Vcl.Db;

namespace Elrevia.Vcl.Provider
{
    /// <summary>
    /// Resolver of a provider with ResolveToDataSet: each change of the delta is made on the
    /// source dataset itself (located, edited, appended or deleted through the provider's
    /// LocateRecord and UpdateRecord), unless the dataset applies it through PSUpdateRecord.
    /// </summary>
    public class TDataSetResolver : TCustomResolver
    {
        internal IntPtr FBookmark;

        public TDataSetResolver(TDataSetProvider AProvider) : base(AProvider) { }

        protected internal override void BeginUpdate()
        {
            base.BeginUpdate();
            TDataSet Source = (Provider as TDataSetProvider).DataSet;
            Source.DisableControls();
            FBookmark = Source.GetBookmark();
        }

        protected internal override void EndUpdate()
        {
            TDataSet Source = (Provider as TDataSetProvider).DataSet;
            try
            {
                // The row the bookmark marked may have been deleted by the applied changes, so the
                // position is restored only while the bookmark is still valid.
                if (FBookmark != IntPtr.Zero && Source.BookmarkValid(FBookmark)) Source.GotoBookmark(FBookmark);
            }
            finally
            {
                // This runs in finally, so the bookmark is freed and controls are re-enabled even
                // if GotoBookmark throws.
                if (FBookmark != IntPtr.Zero) Source.FreeBookmark(ref FBookmark);
                Source.EnableControls();
                base.EndUpdate();
            }
        }

        /// <summary>The conflict buffer holds the source row's current values.</summary>
        protected internal override void InitializeConflictBuffer(TUpdateTree Tree)
        {
            // The source is first positioned on the delta's row so that AssignCurValues copies
            // that row's values.
            Provider.LocateRecord(Tree.Source, Tree.Delta);
            Tree.Delta.AssignCurValues(Tree.Source);
        }

        protected internal override void DoUpdate(TUpdateTree Tree)
        {
            if (((IProviderSupport)Tree.Source).PSUpdateRecord(TUpdateKind.ukModify, Tree.Delta)) return;
            Provider.LocateRecord(Tree.Source, Tree.Delta);
            // Edit must come before UpdateRecord writes the delta's values into the located row,
            // and Post then stores them.
            Tree.Source.Edit();
            Provider.UpdateRecord(Tree.Source, Tree.Delta, false, false);
            Tree.Source.Post();
        }

        protected internal override void DoDelete(TUpdateTree Tree)
        {
            if (((IProviderSupport)Tree.Source).PSUpdateRecord(TUpdateKind.ukDelete, Tree.Delta)) return;
            Provider.LocateRecord(Tree.Source, Tree.Delta);
            Tree.Source.Delete();
        }

        protected internal override void DoInsert(TUpdateTree Tree)
        {
            if (((IProviderSupport)Tree.Source).PSUpdateRecord(TUpdateKind.ukInsert, Tree.Delta)) return;
            // An insert needs no LocateRecord, because Append opens a new row that UpdateRecord
            // fills before Post.
            Tree.Source.Append();
            Provider.UpdateRecord(Tree.Source, Tree.Delta, false, false);
            Tree.Source.Post();
        }
    }
}
