/*
 * Runs the cleaning pass on a worker thread. Each selected category is walked, and every item goes
 * to the IClean call that fits its type: cache files and APKs are deleted by path, and running
 * apps are stopped by package name. Successes and freed size are counted, and progress is updated
 * after each handled item. A disconnect of the chosen device sets a flag that ends the loops at
 * the next check. When the work finishes, a successful run commits the device and the view moves
 * to the complete page on the main thread.
 */
using Module.Base.Model.Parameter;
using Module.Base.View.Animation;
using Module.Base.ViewModel.Transmisstion;
using Module.Clean.Model;
using Prism.Commands;
using Prism.Services.Dialogs;
using Service.Android.Clean;
using Service.Android.Connection;
using Service.Android.Model.Clean;
using System.Collections.Generic;
using System.Diagnostics;
using Utilities.AppTool;
using Prism.Regions;
using Project.Enums.Control;
using Utilities.ThreadInvoke;
using Utilities.Extensions;
using Project.AndroidData.Connect;
using Module.Base.Model;
using Module.Base.Model.DataDisplayed;
using Core.Tracing.Enum;

namespace Module.Clean.ViewModel
{
	public class CleaningViewModel: TransmissionBaseViewModel
    {
		private IClean _IClean;

		public CleaningViewModel(IClean clean)
        {
			_IClean = clean;
        }

		/// <summary>
		/// This flag is set by the disconnect handler and read by the worker loop between items. It
		/// is cleared on each arrival so that a disconnect from an earlier run does not stop a new
		/// one.
		/// </summary>
		private bool disconnect;
		public override void OnNavigatedTo(NavigationContext navigationContext)
		{
			base.OnNavigatedTo(navigationContext);
			disconnect = false;
			// The handler is removed again in OnNavigatedFrom, so it is attached only while this
			// page is shown.
			AndroidConnect.Instance.DeviceDisconnectedEvent += Instance_DeviceDisconnectedEvent;
			InitUI();
			// The error handler marks the run as failed. The completion handler moves back to the
			// main thread before it commits the device and navigates.
			FunctionInvoke.InvokeByThread(() =>
			{
				StartTransfer();
			}, "Clean_Cleaning", (errorEvent) =>
			{
				ModuleParameter.IsTransferSuccess = false;
			}, (result) =>
			 {
				 FunctionInvoke.InvokeByMainThread(() =>
				 {
					 if (ModuleParameter.IsTransferSuccess)
					 {
						 var serialNum = (ModuleParameter as CleanModuleParameter).SerialNumber;
						 var deviceName = (ModuleParameter as CleanModuleParameter).DeviceName;
						 CommitDevice(Base.Utilities.PageType.CLEAN, serialNum, deviceName);
					 }
					 RequestNavigate("Clean_MainView", NavigationName.Clean_Complete);
				 });
			 });

		}

		private void Instance_DeviceDisconnectedEvent(AdbDevice obj)
		{
			// Only a disconnect of the device being cleaned stops the run; other devices are
			// ignored.
			if (obj.SerialNumber == (ModuleParameter as CleanModuleParameter).SerialNumber)
			{
				disconnect = true;
			}
		}

		/// <summary>
		/// 初始化UI，根据是否连接手机设置
		/// </summary>
		private void InitUI()
		{
			ModuleParameter.NavigationBarVM.IsShowBackButton = false;
			TransmissionTitle = GetResourceValue("Clean_Cleaning_Title");
			TransmissionTip = GetResourceValue("Clean_Cleaning_Tip");
			TransmissionProgressTip = GetResourceValue("Clean_Cleaning_Progress").Format(0);
			TransmissionWarning = GetResourceValue("SDCardRecvoer_Transmission_Warning");
			TransmissionAnimation = new AnimationCleanView();
		}

		public override  void StartTransfer()
		{
			TransmissionProgress = 0;
			double totalCount = 0;
			double scanedCount = 0;
			long successSize = 0;
			// The counter is cleared before the run, because the complete page later reads
			// ResultDataManager.Instance.SuccessCount for this run alone.
			ResultDataManager.ClearRecord();
			IsWaittingAnimation = false;
			// The total is summed before any cleaning so progress has a fixed denominator. With 4
			// items, the third handled item gives 75 and the tip shows "75.00".
			foreach (DataCategoryBase item in (ModuleParameter as CleanModuleParameter).SelectCleanData)
			{
				totalCount += item.GetCheckedCount(false);
			}

			foreach (DataCategoryBase item in (ModuleParameter as CleanModuleParameter).SelectCleanData)
			{
				if (disconnect)
				{
					break;
				}
				foreach (var item1 in (item.GetSelectedItem(false, -1) as List<object>))
				{
					if (disconnect)
					{
						break;
					}
					CacheModel model = item1 as CacheModel;
					if (model != null)
					{
						var path = model.Path;
						if (_IClean.CleanCacheFile(path))
						{
							ResultDataManager.Instance.AddSuccessCount(1);
							// Freed size comes from a different field for each type: Size for
							// cache files, MemorySize for running apps and FileSize for APKs.
							successSize += model.Size;
						}
						// Failed items advance progress too, so progress measures attempts, not
						// successes.
						scanedCount++;
						TransmissionProgress = (scanedCount / totalCount) * 100;
						TransmissionProgressTip = GetResourceValue("Clean_Cleaning_Progress").Format(TransmissionProgress.ToString("0.00"));
					}
					else
					{
						RuningAppModel appModel = item1 as RuningAppModel;
						if (appModel != null)
						{
							var packageName = appModel.PackageName;
							if (_IClean.CleanRuningApp(packageName))
							{
								ResultDataManager.Instance.AddSuccessCount(1);
								successSize += appModel.MemorySize;
							}
							scanedCount++;
							TransmissionProgress = (scanedCount / totalCount) * 100;
							TransmissionProgressTip = GetResourceValue("Clean_Cleaning_Progress").Format(TransmissionProgress.ToString("0.00"));
						}
						else
						{
							// An item that is none of the three types is skipped without advancing
							// progress.
							var deleteApk = item1 as ApkModel;
							if (deleteApk != null)
							{
								string path = deleteApk.Path;
								if (_IClean.CleanCacheFile(path))
								{
									ResultDataManager.Instance.AddSuccessCount(1);
									successSize += deleteApk.FileSize;
								}
								scanedCount++;
								TransmissionProgress = (scanedCount / totalCount) * 100;
								TransmissionProgressTip = GetResourceValue("Clean_Cleaning_Progress").Format(TransmissionProgress.ToString("0.00"));
							}
						}
					}
				}
			}
			// Storage is refreshed after the loops, even when a disconnect ended them early.
			AndroidConnect.Instance.RefreshStorage((ModuleParameter as CleanModuleParameter).SerialNumber);
			(ModuleParameter as CleanModuleParameter).SuccessSize = successSize;
			(ModuleParameter as CleanModuleParameter).TotalCount = (int)totalCount;
			(ModuleParameter as CleanModuleParameter).IsTransferSuccess = ResultDataManager.Instance.SuccessCount != 0;
			Trace.TraceInformation(string.Format("Clean Cache Result : {0}", ResultDataManager.Instance.SuccessCount != 0));

		}

		public override void OnCommandStop()
		{

		}
		public override void OnNavigatedFrom(NavigationContext navigationContext)
		{
			base.OnNavigatedFrom(navigationContext);
			// Removing the handler here keeps a disconnect after leaving the page from setting the
			// flag.
			AndroidConnect.Instance.DeviceDisconnectedEvent -= Instance_DeviceDisconnectedEvent;
		}
	}
}
