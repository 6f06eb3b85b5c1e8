namespace Assets.Scripts.Components
{
    public static class InputFieldExtension
    {
        /// <summary>
        /// For InputField.onValidateInput: refuses line breaks (a null character is not added).
        /// </summary>
        public static char ValidateNoNewLine(string text, int charIndex, char addedChar)
        {
            if (addedChar == '\n' || addedChar == '\r')
            {
                return '\0';
            }

            return addedChar;
        }
    }
}
