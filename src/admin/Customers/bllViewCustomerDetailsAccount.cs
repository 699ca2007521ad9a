/*
 * Holds a customer's account values in properties, and reads or saves a customer's account data
 * through the sp_CustomerInfo procedure. getCustomerAccountDetails sends call type 5 and returns
 * the DataSet. setCustomerAccountDetails sends call type 6 with the values currently held in the
 * fields, so callers set the properties first and then call it. Both report through a ref
 * AppResultSet that starts as success and turns false with a message on an exception. The save
 * also fails when the procedure's first value is "0".
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DataAccess;

namespace DORROVIA.OBDEREL.BusinessLogicLayer.admin.Customers
{
    public class bllViewCustomerDetailsAccount
    {

        #region : Variable :

        /// <summary>
        /// Every field starts as an empty string, so a property that is never set is sent to the
        /// procedure as "".
        /// </summary>
        private string _strTitle = "";
        private string _strFirstName = "";
        private string _strLastName = "";
        private string _strAddress1 = "";
        private string _strAddress2 = "";
        private string _strAddress3 = "";
        private string _strCity = "";
        private string _strState = "";
        private string _strZipCode = "";
        private string _strCountry = "";
        private string _strPrimaryPhone = "";
        private string _strSecondaryPhone = "";
        private string _strEmail = "";


        /// <summary>
        /// These fields and _strSameAs back their properties only; setCustomerAccountDetails reads
        /// just the thirteen fields above, from _strTitle to _strEmail.
        /// </summary>
        private string _strFirstNameS = "";
        private string _strLastNameS = "";
        private string _strAddress1S = "";
        private string _strAddress2S = "";
        private string _strCityS = "";
        private string _strStateS = "";
        private string _strZipCodeS = "";
        private string _strCountryS = "";
        private string _strSameAs = "";

        #endregion

        # region : property :


        /// <summary>
        /// Each property is a plain get and set over its field with no checks, so any value, null
        /// included, is stored as given and used by the next save.
        /// </summary>
        public string Title
        {
            set
            {
                _strTitle = value;
            }
            get
            {
                return _strTitle;
            }
        }

        public string FirstName
        {
            set
            {
                _strFirstName = value;
            }
            get
            {
                return _strFirstName;
            }
        }

        public string LastName
        {
            set
            {
                _strLastName = value;
            }
            get
            {
                return _strLastName;
            }
        }

        public string Address1
        {
            set
            {
                _strAddress1 = value;
            }
            get
            {
                return _strAddress1;
            }
        }

        public string Address2
        {
            set
            {
                _strAddress2 = value;
            }
            get
            {
                return _strAddress2;
            }
        }

        public string Address3
        {
            set
            {
                _strAddress3 = value;
            }
            get
            {
                return _strAddress3;
            }
        }
        public string City
        {
            set
            {
                _strCity = value;
            }
            get
            {
                return _strCity;
            }
        }

        public string State
        {
            set
            {
                _strState = value;
            }
            get
            {
                return _strState;
            }
        }

        public string ZipCode
        {
            set
            {
                _strZipCode = value;
            }
            get
            {
                return _strZipCode;
            }
        }

        public string Country
        {
            set
            {
                _strCountry = value;
            }
            get
            {
                return _strCountry;
            }
        }

        public string PrimaryPhone
        {
            set
            {
                _strPrimaryPhone = value;
            }
            get
            {
                return _strPrimaryPhone;
            }
        }

        public string SecondaryPhone
        {
            set
            {
                _strSecondaryPhone = value;
            }
            get
            {
                return _strSecondaryPhone;
            }
        }

        public string Email
        {
            set
            {
                _strEmail = value;
            }
            get
            {
                return _strEmail;
            }
        }

        public string FirstNameS
        {
            set
            {
                _strFirstNameS = value;
            }
            get
            {
                return _strFirstNameS;
            }
        }

        public string LastNameS
        {
            set
            {
                _strLastNameS = value;
            }
            get
            {
                return _strLastNameS;
            }
        }

        public string Address1S
        {
            set
            {
                _strAddress1S = value;
            }
            get
            {
                return _strAddress1S;
            }
        }

        public string Address2S
        {
            set
            {
                _strAddress2S = value;
            }
            get
            {
                return _strAddress2S;
            }
        }


        public string CityS
        {
            set
            {
                _strCityS = value;
            }
            get
            {
                return _strCityS;
            }
        }

        public string StateS
        {
            set
            {
                _strStateS = value;
            }
            get
            {
                return _strStateS;
            }
        }

        public string ZipCodeS
        {
            set
            {
                _strZipCodeS = value;
            }
            get
            {
                return _strZipCodeS;
            }
        }

        public string CountryS
        {
            set
            {
                _strCountryS = value;
            }
            get
            {
                return _strCountryS;
            }
        }

        public string SameAs
        {
            set
            {
                _strSameAs = value;
            }
            get
            {
                return _strSameAs;
            }
        }
        #endregion

        # region :Function:

        /// <summary>
        /// Uses local DBAccess and DataSet objects rather than fields, so separate calls share no
        /// state. On an exception, the empty DataSet created here comes back with success false.
        /// </summary>
        public DataSet getCustomerAccountDetails(ref Common.AppResultSet appResultSet, String CustomerID)
        {

            DBAccess objData = new DBAccess();
            DataSet returnDs = new DataSet();
            appResultSet.success = true;

            try
            {
                returnDs = objData.RunSPReturnDataSet("sp_CustomerInfo"
                                                        , new SqlParameter("@CallType", 5)
                                                        , new SqlParameter("@CustomerId", CustomerID)
                                                        );
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return returnDs;
        }

        public void setCustomerAccountDetails(ref Common.AppResultSet appResultSet, String CustomerID)
        {

            // The result text starts at "0", so a reply with no rows leaves it there and the save
            // is reported as failed.
            String strResult = "0";
            DBAccess objData = new DBAccess();
            // Success is set before the try, so only an exception or a "0" result turns it false.
            appResultSet.success = true;

            try
            {

                // The values are read from the fields at the moment of the call, so a property
                // changed after this call does not affect what was saved. Besides the call type
                // and customer id, thirteen values are sent.
                SqlDataReader dr = objData.RunSPReturnDR("sp_CustomerInfo"
                                                        , new SqlParameter("@CallType", 6)
                                                        , new SqlParameter("@CustomerId", CustomerID)
                                                        , new SqlParameter("@Title", _strTitle)
                                                        , new SqlParameter("@FirstName", _strFirstName)
                                                        , new SqlParameter("@LastName", _strLastName)
                                                        , new SqlParameter("@AddressLine1", _strAddress1)
                                                        , new SqlParameter("@AddressLine2", _strAddress2)
                                                        , new SqlParameter("@AddressLine3", _strAddress3)
                                                        , new SqlParameter("@City", _strCity)
                                                        , new SqlParameter("@Postal", _strZipCode)
                                                        , new SqlParameter("@State", _strState)
                                                        , new SqlParameter("@Country", _strCountry)
                                                        , new SqlParameter("@PrimaryPhone", _strPrimaryPhone)
                                                        , new SqlParameter("@SecondaryPhone", _strSecondaryPhone)
                                                        , new SqlParameter("@EmailAddress", _strEmail)
                                                        );

                if (dr.HasRows)
                {
                    if (dr.Read())
                    {
                        // The first column as text decides the outcome. Any text other than "0"
                        // counts as saved, including "" from a DBNull.
                        strResult = dr[0].ToString();
                    }
                }
                // Closes the reader on the normal path before the result is checked; the check
                // itself needs only strResult.
                dr.Close();

                // A "0" result does not throw, so the catch is not reached and the fixed save
                // message stays as the reported reason.
                if (strResult == "0")
                {
                    appResultSet.success = false;
                    appResultSet.message = "Some problem has occur in save your data";
                }
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
        }
        #endregion
    }
}
