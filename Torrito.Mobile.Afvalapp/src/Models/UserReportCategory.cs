/*
 * Report category built for data binding. Each setter compares the new value with its backing
 * field and raises PropertyChanged only on a real change, so assigning the same value again is
 * silent. Strings are compared ordinally, so a change in case counts as a change. The form-field
 * settings and the remarks limit map to explicit JSON names, which must match the payload exactly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;


namespace Torrito.Mobile.Afvalapp.Models
{
	public class UserReportCategory : INotifyPropertyChanged
	{
		private long iId;
		private string iCategoryName;
		private string iCategoryDescription;
		private long iRegionId;
		private DateTime iDeletedDate;
		private string iDeletedBy;
		private FormFieldConfiguration iPhotoField;
		private FormFieldConfiguration iGpsLocationField;
		private FormFieldConfiguration iRemarksField;
		/// <summary>
		/// Starts at Constants.DefaultRemarksFieldLength, so the limit keeps a value when the JSON
		/// leaves out remarksFieldsLimit. Newtonsoft does not touch properties that are absent from
		/// the payload.
		/// </summary>
		private int iRemarksFieldLimit = Constants.DefaultRemarksFieldLength;
		private bool iIsSelected;
		private List<City> iCities;

		public long ID
		{
			get { return iId; }
			set
			{
				if (iId != value)
				{
					iId = value;
					this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(ID)));
				}
			}
		}

		public string CategoryName
		{
			get { return iCategoryName; }
			set
			{
				if (!String.Equals(iCategoryName, value, StringComparison.Ordinal))
				{
					iCategoryName = value;
					this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(CategoryName)));
				}
			}
		}

		public string CategoryDescription
		{
			get { return iCategoryDescription; }
			set
			{
				if (!String.Equals(iCategoryDescription, value, StringComparison.Ordinal))
				{
					iCategoryDescription = value;
					this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(CategoryDescription)));
				}
			}
		}

		public long RegionId
		{
			get { return iRegionId; }
			set
			{
				if (iRegionId != value)
				{
					iRegionId = value;
					this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(RegionId)));
				}
			}
		}

		public DateTime DeletedDate
		{
			get { return iDeletedDate; }
			set
			{
				// DateTime equality compares ticks only, so a change of Kind alone raises no
				// notification.
				if (!DateTime.Equals(iDeletedDate, value))
				{
					iDeletedDate = value;
					this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(DeletedDate)));
				}
			}
		}

		public string DeletedBy
		{
			get { return iDeletedBy; }
			set
			{
				if (!String.Equals(iDeletedBy, value, StringComparison.Ordinal))
				{
					iDeletedBy = value;
					this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(DeletedBy)));
				}
			}
		}

		/// <summary>
		/// The JSON key differs from the property name, so renaming it breaks deserialization of
		/// this field.
		/// </summary>
		[JsonProperty("photoField")]
		public FormFieldConfiguration PhotoField
		{
			get { return iPhotoField; }
			set
			{
				if (iPhotoField != value)
				{
					iPhotoField = value;
					this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(PhotoField)));
				}
			}
		}

		/// <summary>
		/// Read from the JSON key "locationField", not from the property name.
		/// </summary>
		[JsonProperty("locationField")]
		public FormFieldConfiguration GpsLocationField
		{
			get { return iGpsLocationField; }
			set
			{
				if (iGpsLocationField != value)
				{
					iGpsLocationField = value;
					this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(GpsLocationField)));
				}
			}
		}

		/// <summary>
		/// The JSON key is plural, "remarksFields", as is "remarksFieldsLimit" below.
		/// </summary>
		[JsonProperty("remarksFields")]
		public FormFieldConfiguration RemarksField
		{
			get { return iRemarksField; }
			set
			{
				if (iRemarksField != value)
				{
					iRemarksField = value;
					this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(RemarksField)));
				}
			}
		}

		[JsonProperty("remarksFieldsLimit")]
		public int RemarksFieldLimit
		{
			get { return iRemarksFieldLimit; }
			set
			{
				if (iRemarksFieldLimit != value)
				{
					iRemarksFieldLimit = value;
					this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(RemarksFieldLimit)));
				}
			}
		}

		/// <summary>
		/// Selection state for the UI that notifies like the other properties, so bound views
		/// update when it is toggled.
		/// </summary>
		public bool IsSelected
		{
			get { return iIsSelected; }
			set
			{
				if (iIsSelected != value)
				{
					iIsSelected = value;
					this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsSelected)));
				}
			}
		}

		public List<City> Cities
		{
			get { return iCities; }
			set
			{
				// List does not override Equals, so this is reference equality. A new list with
				// the same items still notifies, while adding to or removing from the current list
				// does not.
				if (!Object.Equals(iCities, value))
				{
					iCities = value;
					this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Cities)));
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
		{
			// The delegate is copied to a local first, so a handler removed on another thread
			// between the null check and the call cannot cause a null invocation.
			var handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, eventArgs);
			}
		}
	}
}
