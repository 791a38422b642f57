/*
 * Turns an enum type into an EnumDefinition of named entries, with each value taken as a number or
 * as text. An optional item configuration decides where the entries come from. When it marks the
 * type as stored, they follow its index orders and string annotations. Otherwise they come from
 * the enum's own runtime values. Text values are used when the registration's exclude predicate
 * accepts the type or the configuration marks it as a row version.
 */
using System;
using System.Collections.Generic;

using Annotations;

using App.Extensions;

using Builders;

namespace App.Files
{
    internal class EnumDescriptorBuilder
    : IEnumDescriptorBuilder
    {
        private readonly ContextRegistration contextRegistration;
        private readonly IMemberSizer memberSizer;
        private readonly ITypeNameProvider typeNameProvider;

        public EnumDescriptorBuilder( ContextRegistration contextRegistration, IMemberSizer memberSizer, ITypeNameProvider typeNameProvider )
        {
            this.contextRegistration = contextRegistration;
            this.memberSizer = memberSizer;
            this.typeNameProvider = typeNameProvider;
        }

        /// <summary>
        /// The configuration may be null, and then the entries always come from the enum's runtime
        /// values.
        /// </summary>
        public EnumDefinition Build( Type type, ItemResolution? typeConfiguration )
        {
            // The exclude predicate may be unset; a null result counts as false, so only an
            // explicit true switches to text values.
            bool useNames = ( contextRegistration.ShouldExcludeType?.Invoke( type ) == true ) || ( typeConfiguration?.GetIsRowVersion() == true );
            List<EnumEntry> entries = new List<EnumEntry>();
            // Integer division halves the type-name length, so a name of 9 characters gives an
            // indentation of 4.
            int indentation = memberSizer.GetTypeName( type ).Length / 2;
            if(typeConfiguration?.GetIsStored() == true)
            {
                Dictionary<string, int?> indexOrders = typeConfiguration.GetIndexOrders();
                int position = 0;
                foreach(var pair in indexOrders)
                {
                    // IsLast marks only the final pair in dictionary enumeration order, so an
                    // empty dictionary yields no entries and no last marker.
                    bool isLast = ( position == indexOrders.Count - 1 );
                    object value;
                    if(useNames && typeConfiguration.GetStringAnnotations().TryGetValue( pair.Key, out string annotation ))
                    {
                        // Null, empty and one-character annotations skip the quote check and are
                        // used unchanged.
                        if(( !string.IsNullOrEmpty( annotation ) ) && ( annotation.Length >= 2 ))
                        {
                            // Only matching outer quotes are stripped, so 'Red' or "Red" becomes
                            // Red, while a mixed pair such as "Red' is kept whole.
                            if(( ( annotation.StartsWith( "\"" ) && annotation.EndsWith( "\"" ) ) || ( ( annotation.StartsWith( "'" ) && annotation.EndsWith( "'" ) ) ) ))
                            {
                                value = annotation.Substring( 1, annotation.Length - 2 );
                            }
                            else
                            {
                                value = annotation;
                            }
                        }
                        else
                        {
                            value = annotation;
                        }
                    }
                    else
                    {
                        // Without text mode the stored index order becomes the value and may be
                        // null.
                        value = ( useNames ? pair.Key : (object)pair.Value );
                    }

                    entries.Add( new EnumEntry
                                 {
                                     Name = pair.Key,
                                     Value = value,
                                     IsLast = isLast
                                 } );
                    position++;
                }
            }
            else
            {
                // Entries follow the order Enum.GetValues returns, which is sorted by underlying
                // value, not by declaration order.
                Array values = Enum.GetValues( type );
                for(int index = 0; index < values.Length; index++)
                {
                    object enumValue = values.GetValue( index );
                    bool isLast = ( index == values.Length - 1 );
                    string name = Enum.GetName( type, enumValue );
                    object value;
                    if(useNames)
                    {
                        value = name;
                    }
                    else
                    {
                        // Convert.ToInt32 throws OverflowException for underlying values outside
                        // the Int32 range.
                        value = Convert.ToInt32( enumValue );
                    }

                    entries.Add( new EnumEntry
                                 {
                                     Name = name,
                                     Value = value,
                                     IsLast = isLast
                                 } );
                }
            }

            string typeName = typeNameProvider.GetOverloadSuffix( type );
            return
            (
                new EnumDefinition
                {
                    EnumType = type,
                    Entries = entries,
                    Indentation = indentation,
                    IsStringEnum = useNames,
                    TypeName = typeName
                }
            );
        }
    }
}
