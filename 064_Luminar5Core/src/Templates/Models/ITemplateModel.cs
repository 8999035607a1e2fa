/*
 * Contract for a single template entry in the templates UI. It covers selection, favorites, amount
 * and preview, reset, editing, renaming, and deletion from disk. The members marked internal can
 * be reached only from this assembly, and implementations provide them explicitly.
 */
using System;
using System.IO.Abstractions;
using System.Threading.Tasks;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Images;
using Common.PresetsList.Models.Interfaces;

namespace Luminar5.Core.Templates.Models
{
	public interface ITemplateModel: IPresetAmount, IDisposable, ISuggestedItem, IFavoriteItem, ISortedItem,
		IPreviewItem
	{
		event System.Action<bool> SelectionChanged;
		
		public LazyImageControl LazyImage { get; }
		
		public bool IsSelected { get; set; }
		
		internal string Guid { get; }
		
		public TemplateType TemplateType { get; }

		Task<bool> GetIsChangedAsync();

		public bool IsEditing();
		
		public Task<bool> SelectAsync();

		public void ExitLookPreviewMode();

		public Task ResetAsync();

		public Task ResetAmountAsync();
		
		/// <summary>
		/// The directory holding the template's files, which is also where its localizations are
		/// read from.
		/// </summary>
		internal IDirectoryInfo Directory { get; }
		
		public bool TryDelete();

		public void Edit();

		internal void UpdateFiltersGroup(IFiltersGroupDTO filtersGroupDTO);

		internal void SetImage(LazyImageControl lazyImage);

		internal Task UpdateIsChangedAsync();

		event System.Action<bool> Edited;

		public bool GetIs(TemplateType templateType);

		public void DeleteWithDialog();

		public void ShowInExplorer();
		
		public event System.Action<string> NameChanged;

		/// <summary>
		/// Returns false when the rename could not be saved, and leaves the current name unchanged
		/// in that case.
		/// </summary>
		internal bool SaveWithNewName(string newName);
		
		public string AnalyticsName { get; }
	}
}
