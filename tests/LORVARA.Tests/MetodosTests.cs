/*
 * Checks that _Metodos.IsValidEmail accepts only a bare address and rejects empty text, a
 * display-name form, and text without @.
 */
using Xunit;

namespace LORVARA.Tests
{
    public class MetodosTests
    {
        [Theory]
        [InlineData("usuario@empresa.com.br", true)]
        [InlineData("", false)]
        [InlineData("Nome <a@b.com>", false)]
        [InlineData("sem arroba", false)]
        public void IsValidEmail_AceitaSoUmEnderecoSimples(string email, bool valido)
        {
            Assert.Equal(valido, _Metodos.IsValidEmail(email));
        }
    }
}
