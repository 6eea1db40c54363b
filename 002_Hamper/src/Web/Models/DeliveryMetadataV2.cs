/*
 * Extends delivery settings with separate lists of drop-off and pick-up times, each held as a
 * TimeSpan.
 */
using System;
using System.Collections.Generic;

namespace Hamper.Web.Models {
	public class DeliveryMetadataV2 : DeliveryMetadata {

		public DeliveryServiceTimeSlots deliveryServiceTimeSlots { get; set; }
	}

	public class DeliveryServiceTimeSlots {
		public List<TimeSpan> DropOff { get; set; }
		public List<TimeSpan> PickUp { get; set; }
	}
}
