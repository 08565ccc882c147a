using System;
using System.Collections.Generic;

namespace Identity.Product.Services.Model
{
    /// <summary>
    /// The signed-in user's token, as the product keeps it in the profile.
    /// </summary>
    public class Token
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public string Scope { get; set; }
        public string TokenType { get; set; }
        public string ObsaDexId { get; set; }
        public DateTime CreationTime { get; set; }
        public int ExpiresIn { get; set; }
        public bool IsActivated { get; set; }

        /// <summary>Takes every value of the other token, so holders of this object see them.</summary>
        public void Copy(Token other)
        {
            AccessToken = other.AccessToken;
            RefreshToken = other.RefreshToken;
            Scope = other.Scope;
            TokenType = other.TokenType;
            ObsaDexId = other.ObsaDexId;
            CreationTime = other.CreationTime;
            ExpiresIn = other.ExpiresIn;
            IsActivated = other.IsActivated;
        }
    }

    /// <summary>The user's profile, as the profile service sends it.</summary>
    public class User
    {
        public string ProfileName { get; set; }
        public string DisplayName { get; set; }
        public string Email { get; set; }
        public string PictureUrl { get; set; }
    }

    public class SurveyResponse
    {
        public string QuestionText { get; set; }
        public string AnswerText { get; set; }
    }

    public class Survey
    {
        public string Name { get; set; }
        public List<SurveyResponse> SurveyResponses { get; set; } = new List<SurveyResponse>();
    }

    public class UserProfile
    {
        public Token Token { get; set; } = new Token();
        public User User { get; set; } = new User();
        public string DefaultProfileName { get; set; }
        public Survey Survey { get; set; }
    }

    public class ProductCredentials
    {
        public string ClientIdentifier { get; set; }
    }

    /// <summary>The product asking: its name, the surveys it wants and its client.</summary>
    public class ProductData
    {
        public string Name { get; set; }
        public IList<string> SurveysWanted { get; set; } = new List<string>();
        public ProductCredentials Credentials { get; set; } = new ProductCredentials();
    }
}
