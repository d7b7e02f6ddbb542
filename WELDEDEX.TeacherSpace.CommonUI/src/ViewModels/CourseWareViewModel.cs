/*
 * Backs a courseware picker dialog. A caller-filled instance travels as the "ViewModel" dialog
 * parameter that GetDialogParam builds, and the dialog's own instance copies it in OnDialogOpened.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELDEDEX.TeacherSpace.Common;
using Prism.Services.Dialogs;

namespace WELDEDEX.TeacherSpace.CommonUI.ViewModels
{
    public class CourseWareViewModel : LayoutWindowViewModel
    {
        public CourseWareViewModel()
        {
            Title = "选择课件";
            WareItems = new ObservableCollection<CommonItem>();
        }

        private ObservableCollection<CommonItem> wareItems;
        public ObservableCollection<CommonItem> WareItems
        {
            get { return wareItems; }
            set { SetProperty(ref this.wareItems, value); }
        }

        private CommonItem selectedItem;

        public CommonItem SelectedItem
        {
            get { return selectedItem; }
            set { SetProperty(ref this.selectedItem, value); }
        }


        private bool showTitle;
        public bool ShowTitle
        {
            get { return showTitle; }
            set { SetProperty(ref this.showTitle, value); }
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            var model = parameters.GetValue<CourseWareViewModel>("ViewModel");
            if (model != null)
            {
                model.CopyTo(this);
                // Items are reloaded into the existing collection, and then the first item becomes
                // the selection. ShowTitle is set only when there is more than one item: one item
                // gives false, and no items give false with a null selection.
                this.WareItems.Clear();
                this.WareItems.AddRange(model.WareItems);
                this.SelectedItem = this.WareItems.FirstOrDefault();
                this.ShowTitle = this.WareItems.Count > 1;
            }
        }

        public override IDialogParameters GetDialogParam()
        {
            DialogParameters parameters = new DialogParameters();
            // The key must match the one OnDialogOpened reads.
            parameters.Add("ViewModel", this);
            return parameters;
        }
    }
}
