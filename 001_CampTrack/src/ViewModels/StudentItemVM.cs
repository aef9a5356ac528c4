/*
 * Wraps one Student for an add-or-edit form, either a new record or an existing one, and forwards
 * property reads and writes straight to it. The parameterless path seeds IEP dates and a fixed
 * title, while the other path builds the title once from the names. No change events are raised.
 */
using CampTrack.Helpers;
using CampTrack.Models;
using System;

namespace CampTrack.ViewModels
{
    class StudentItemVM
    {
        public HeaderModel HeaderModel { get; set; }

        private Student _model = null;
        private string _name = null;

        public StudentItemVM()
        {
            HeaderModel = new HeaderModel((App)Xamarin.Forms.Application.Current);
            _model = new Student();
            _name = "Add Student";
            _model.StuIepDate = DateTime.Now;
            // Reads StuIepDate back through the property, so it must follow the line above. Any
            // day in year Y gives December 31 of Y.
            _model.StuIepNextEvalDate = new DateTime(StuIepDate.Year,12,31);
        }
        public StudentItemVM(Student model)
        {
            HeaderModel = new HeaderModel((App)Xamarin.Forms.Application.Current);
            _model = model;
            // Set once here. If both names are null the result is a single space, and later name
            // edits do not update it.
            _name = model.StuFirstName + " " + model.StuLastName;
        }

        public Student Student{
            get{return _model;}
        }
        public int StuKey
        {
            get { return _model.StuKey;}
        }
        public string Name
        {
            get { return _name;}
            set { _name = value;}
        }
        public string StuFirstName
        {
            // Getters turn a null name into an empty string, but setters store whatever they are
            // given, including null.
            get { return _model.StuFirstName ?? string.Empty;}
            set
            {
                _model.StuFirstName = value;
            }
        }
        public string StuLastName
        {
            get { return _model.StuLastName ?? string.Empty;}
            set
            {
                _model.StuLastName = value;
            }
        }
        public int StuGrade
        {
            get { return _model.StuGrade;}
            set
            {
                _model.StuGrade = value;
            }
        }
        public DateTime StuIepDate
        {
            get { return _model.StuIepDate;}
            set
            {
                _model.StuIepDate = value;
            }
        }
        public DateTime StuIepNextEvalDate
        {
            get { return _model.StuIepNextEvalDate;}
            set
            {
                _model.StuIepNextEvalDate = value;
            }
        }
    }
}
