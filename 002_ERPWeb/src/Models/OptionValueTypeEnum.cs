/*
 * Defines four explicitly numbered value kinds, Text, JSON, Number and Bool, starting at 1.
 */
using ERPWeb.Helper;
using Models.Base;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ERPWeb.Models
{
    public enum OptionValueTypeEnum
    {
        Text = 1,
        JSON = 2,
        Number=3,
        Bool=4,
    }

}
