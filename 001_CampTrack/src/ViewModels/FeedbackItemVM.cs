/*
 * Wraps a Feedback record for display and editing, passing comment, source page and response text
 * through to the model and turning null strings into empty ones. The parameterless constructor
 * starts a new record stamped with the current time and titled "Add Feedback". The other
 * constructor wraps an existing record and titles it with its comment date.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using CampTrack.Models;

namespace CampTrack.ViewModels
{
    class FeedbackItemVM
    {
        #region Private Variables
        private Feedback _model;
        private string _name;
        #endregion

        #region Properties
        #region Header
        public HeaderModel HeaderModel { get; set; }
        #endregion
        #endregion

        #region Constructors
        public FeedbackItemVM()
        {
            HeaderModel = new HeaderModel(App.Current as App);
            _model = new Feedback();
            _name = "Add Feedback";
            _model.FeeCommentDate = DateTime.Now;
        }

        public FeedbackItemVM(Feedback model)
        {
            HeaderModel = new HeaderModel(App.Current as App);
            _model = model;
            _name = "Comment ";
            // Comments from the current year show only month and day ("MM/dd"); comments from any
            // other year add the four-digit year.
            if (model.FeeCommentDate.Year == DateTime.Now.Year)
            {
                _name += model.FeeCommentDate.ToString("MM/dd");
            }
            else
            {
                _name += model.FeeCommentDate.ToString("MM/dd/yyyy");
            }
        }
        #endregion

        #region Public Properties
        public Feedback Feedback
        {
            get { return _model; }
        }

        public int FeeKey
        {
            get { return _model.FeeKey; }
        }

        public string FeeComment
        {
            get { return _model.FeeComment ?? string.Empty; }
            set { _model.FeeComment = value; }
        }

        public string FeeSourcePage
        {
            get { return _model.FeeSourcePage ?? string.Empty; }
            set { _model.FeeSourcePage = value; }
        }

        public string FeeCommentUser
        {
            // Read from App.GetStaffName on each get, not from the stored Feedback.
            get { return App.GetStaffName(); }
        }

        public string FeeCommentDate
        {
            // Month first, with a 12-hour clock (hh) and an AM/PM designator (tt).
            get { return _model.FeeCommentDate.ToString("MM/dd/yyyy hh:mm:ss tt"); }
        }

        public string FeeResponse
        {
            get { return _model.FeeResponse ?? string.Empty; }
            set { _model.FeeResponse = value; }
        }

        public string FeeResponseUser
        {
            get { return ""; }
        }

        public string FeeResponseDate
        {
            get { return ""; }
        }
        #endregion
    }
}
