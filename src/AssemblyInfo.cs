using System.Web.UI;

[assembly: WebResource("PersianDatePickup.JsFarsiCalendar.js", "text/javascript")]
[assembly: WebResource("PersianDatePickup.calendar.css", "text/css")]
[assembly: WebResource("PersianDatePickup.Calendar.png", "image/png")]
